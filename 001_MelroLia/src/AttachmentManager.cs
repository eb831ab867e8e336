/*
 * Stores two attachment-name patterns and checks a given attachment name against both. GetIsValid
 * requires the name to pass a Contains test against AttachmentName and a DoesNotContain test
 * against AttachmentNameDNC, both through Filter.IsValidProperty.
 */
namespace MelroLia
{
    public class AttachmentManager
    {
        string AttachmentNameValue = string.Empty;
        string AttachmentNameDNCValue = string.Empty;

        #region AttachmentName
        public string AttachmentName
        {
            get { return AttachmentNameValue; }

            set { AttachmentNameValue = value; }
        }

        public string AttachmentNameDNC
        {
            get { return AttachmentNameDNCValue; }

            set { AttachmentNameDNCValue = value; }
        }

        /// <summary>
        /// Both checks are always evaluated, and the name is valid only when both pass.
        /// </summary>
        public bool GetIsValid(string attachmentName)
        {
            bool c1 = Filter.IsValidProperty(AttachmentName, attachmentName, Filter.ComparisonOperators.Contains, false);
            bool c2 = Filter.IsValidProperty(AttachmentNameDNC, attachmentName, Filter.ComparisonOperators.DoesNotContain, false);

            return c1 && c2;
        }
        #endregion
    }
}
