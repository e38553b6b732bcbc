/*
 * Shared observable base class giving view models property-change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels;

public abstract class ViewModelBase : ObservableObject;
