/*
 * Empty base for view models; change notification comes from ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AutomaticZugferdGenerator.ViewModels;

public class ViewModelBase : ObservableObject
{
}
