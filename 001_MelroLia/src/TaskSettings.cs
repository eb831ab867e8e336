/*
 * Holds a task's settings: an active flag, a visibility flag that starts true, and a random
 * identifier created for each new instance. Changing the active flag raises ActiveChanged, whose
 * handlers are added and removed without locks; ToString combines that flag with the virtual
 * GetTaskType.
 */
using MelroLia;
using System;
using System.Collections.Generic;

namespace MelroLia
{
    public class TaskSettings
    {
        private bool _Active;
        private EventHandler _ActiveChanged;
        private Guid _Id = Guid.NewGuid();
        private bool _Visible = true;
        
        public TaskSettings()
        {
        }

        public bool Active
        {
            get
            {
                return _Active;
            }
            set
            {
                // Assigning the current value again raises nothing, so setting true twice in a row
                // fires the event once.
                if (_Active != value)
                {
                    _Active = value;
                    _ActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler ActiveChanged
        {
            add
            {
                EventHandler temporary_active_changed = _ActiveChanged;
                EventHandler comparand;
                // Combines the new handler with a snapshot and stores the result only if the field
                // still holds that snapshot; if another thread changed it in between, the loop
                // retries with the newer list so no subscription is lost.
                do
                {
                    comparand = temporary_active_changed;
                    EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
                    temporary_active_changed = System.Threading.Interlocked.CompareExchange(ref _ActiveChanged, combined, comparand);
                }
                while ((object)temporary_active_changed != comparand);
            }
            remove
            {
                EventHandler temporary_active_changed = _ActiveChanged;
                EventHandler comparand;
                do
                {
                    comparand = temporary_active_changed;
                    // Delegate.Remove returns null once the last handler is gone, which leaves the
                    // event with no subscribers.
                    EventHandler remaining = (EventHandler)Delegate.Remove(comparand, value);
                    temporary_active_changed = System.Threading.Interlocked.CompareExchange(ref _ActiveChanged, remaining, comparand);
                }
                while ((object)temporary_active_changed != comparand);
            }
        }

        public Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
            }
        }

        public virtual TaskType GetTaskType()
        {
            // The base type reports None; a virtual override can return a specific type.
            return TaskType.None;
        }

        public virtual void NormalizePathPatterns()
        {
        }

        public override string ToString()
        {
            // For an active base instance this yields "Task: Enabled, None".
            return $"Task: {(Active ? "Enabled" : "Disabled")}, {GetTaskType()}";
        }
	}
}
