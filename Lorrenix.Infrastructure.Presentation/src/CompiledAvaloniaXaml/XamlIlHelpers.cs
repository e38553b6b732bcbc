/*
 * Supplies Avalonia binding descriptors (IPropertyInfo) for properties of the weekly planner,
 * catalog, category form and product form view models, and for a few DTO types they show. Each
 * descriptor pairs a private static getter, and for writable properties a setter, that casts the
 * untyped target and value to the concrete type. A public accessor builds a ClrPropertyInfo from
 * those delegates on its first call, stores it in a matching static field, and returns that same
 * instance on later calls. Descriptors built with a null setter can be read but not written
 * through. The accessors share no state with one another, so they may be called in any order.
 */
namespace CompiledAvaloniaXaml
{
    internal partial class XamlIlHelpers
    {
        /// <summary>
        /// Holds the Resources descriptor once gex has built it; null means it has not been built
        /// yet. Being static, one instance serves every view and every target object in the
        /// process.
        /// </summary>
        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_Resources;
        /// <summary>
        /// Returns the descriptor for a property named Resources whose declared type is
        /// List&lt;AppointmentResourceDto&gt;. Reads go through gev and writes through gew, the two
        /// delegates handed to the constructor in the getter and setter positions.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gex()
        {
            // This null test is the whole cache. The only write to the field in this file is the
            // assignment below, so after the first call the stored instance is returned as is. The
            // check is not locked, so first calls made at the same moment on several threads may
            // each construct an instance; all of them describe the same property, and the field
            // keeps the last one stored.
            if (s_binder_Resources is not null)
            {
                return s_binder_Resources;
            }

            // ClrPropertyInfo takes the property name, a getter, a setter and the declared type,
            // in that order. The name and type are what the descriptor reports, while the
            // delegates do the actual reads and writes on the target.
            s_binder_Resources = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Resources",
                gev,
                gew,
                typeof(global::System.Collections.Generic.List<global::Lorrenix.Application.Appointments.DTOs.AppointmentResourceDto>));
            return s_binder_Resources;
        }
        /// <summary>
        /// Reads Count from the list and boxes the int as object, the shape the descriptor's getter
        /// delegate needs. A target that is not a List&lt;AppointmentResourceDto&gt; fails the cast
        /// with InvalidCastException. A null target passes the reference cast but then throws
        /// NullReferenceException when Count is read.
        /// </summary>
        private static object GetResourceListCount(object a)
        {
            return ((global::System.Collections.Generic.List<global::Lorrenix.Application.Appointments.DTOs.AppointmentResourceDto>)a).Count;
        }

        /// <summary>
        /// Caches the Count descriptor. Unlike the others it describes a member of the list itself
        /// rather than of a view model, so its targets are objects of the type gex reports for
        /// Resources.
        /// </summary>
        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ResourceListCount;
        /// <summary>
        /// Builds a read-only descriptor: the setter slot is null because List&lt;T&gt;.Count has
        /// no setter, so a binding can read through it but never write back. List&lt;T&gt; raises
        /// no change notifications, so adding an item does not by itself push a new count through
        /// this descriptor.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gez()
        {
            if (s_binder_ResourceListCount is not null)
            {
                return s_binder_ResourceListCount;
            }

            s_binder_ResourceListCount = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Count",
                GetResourceListCount,
                null,
                typeof(int));
            return s_binder_ResourceListCount;
        }
        /// <summary>
        /// Returns the command object held by the planner. The descriptor built from it reports
        /// IRelayCommand&lt;DateOnly&gt;, so a control bound to it is expected to supply a DateOnly
        /// as the command parameter.
        /// </summary>
        private static object GetPlannerOpenNewAppointmentForDayCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).OpenNewAppointmentForDayCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_PlannerOpenNewAppointmentForDayCommand;
        /// <summary>
        /// The command is only read from the planner and never assigned from the view, so the
        /// setter slot is null. The first call stores the instance, and later calls return it
        /// unchanged.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfb()
        {
            if (s_binder_PlannerOpenNewAppointmentForDayCommand is not null)
            {
                return s_binder_PlannerOpenNewAppointmentForDayCommand;
            }

            s_binder_PlannerOpenNewAppointmentForDayCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "OpenNewAppointmentForDayCommand",
                GetPlannerOpenNewAppointmentForDayCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IRelayCommand<global::System.DateOnly>));
            return s_binder_PlannerOpenNewAppointmentForDayCommand;
        }
        /// <summary>
        /// Boxes the DateOnly held by the AddSlot target. DateOnly is a struct, so each read yields
        /// a fresh boxed copy, and changing that box never reaches the slot.
        /// </summary>
        private static object GetAddSlotDate(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.AddSlot)a).Date;
        }
        /// <summary>
        /// Unboxes the incoming value straight to DateOnly. Unboxing needs the exact type: a boxed
        /// DateTime or a date string throws InvalidCastException, and null throws
        /// NullReferenceException. Any conversion therefore has to happen before this setter is
        /// reached.
        /// </summary>
        private static void SetAddSlotDate(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.AddSlot)a).Date = (global::System.DateOnly)value;
        }

        /// <summary>
        /// Caches the writable Date descriptor for AddSlot targets. The getter and setter above
        /// both cast to AddSlot, so this descriptor fits only objects of that type.
        /// </summary>
        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_AddSlotDate;
        /// <summary>
        /// Both delegates are passed, so unlike the planner command descriptors this one is
        /// writable, and a two-way binding can push a chosen date back into the AddSlot.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfe()
        {
            if (s_binder_AddSlotDate is not null)
            {
                return s_binder_AddSlotDate;
            }

            s_binder_AddSlotDate = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Date",
                GetAddSlotDate,
                SetAddSlotDate,
                typeof(global::System.DateOnly));
            return s_binder_AddSlotDate;
        }
        /// <summary>
        /// Returns the slot's IsVisible flag as a boxed bool; the descriptor below reports
        /// typeof(bool) to match.
        /// </summary>
        private static object GetAddSlotIsVisible(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.AddSlot)a).IsVisible;
        }
        /// <summary>
        /// (bool)value accepts only a boxed bool. A boxed int such as 1, or the string "true",
        /// fails with InvalidCastException, and null fails with NullReferenceException.
        /// </summary>
        private static void SetAddSlotIsVisible(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.AddSlot)a).IsVisible = (bool)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_AddSlotIsVisible;
        /// <summary>
        /// Returns the shared IsVisible descriptor for AddSlot, built with both delegates so the
        /// flag can be written as well as read.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfh()
        {
            if (s_binder_AddSlotIsVisible is not null)
            {
                return s_binder_AddSlotIsVisible;
            }

            s_binder_AddSlotIsVisible = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "IsVisible",
                GetAddSlotIsVisible,
                SetAddSlotIsVisible,
                typeof(bool));
            return s_binder_AddSlotIsVisible;
        }
        /// <summary>
        /// Boxes the planner's ShowDetailPanel flag as object for the getter delegate.
        /// </summary>
        private static object GetPlannerShowDetailPanel(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).ShowDetailPanel;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_PlannerShowDetailPanel;
        /// <summary>
        /// Builds a descriptor with no setter and a reported type of bool, so the view reads this
        /// flag but cannot change it through the binding.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfj()
        {
            if (s_binder_PlannerShowDetailPanel is not null)
            {
                return s_binder_PlannerShowDetailPanel;
            }

            s_binder_PlannerShowDetailPanel = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "ShowDetailPanel",
                GetPlannerShowDetailPanel,
                null,
                typeof(bool));
            return s_binder_PlannerShowDetailPanel;
        }
        /// <summary>
        /// A string is a reference type, so this returns the same instance the planner holds,
        /// including null, with no boxing.
        /// </summary>
        private static object GetPlannerPanelTitle(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).PanelTitle;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_PlannerPanelTitle;
        /// <summary>
        /// A read-only string descriptor: a null setter means the title shown in the panel cannot
        /// be edited back into the planner through this binding.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfl()
        {
            if (s_binder_PlannerPanelTitle is not null)
            {
                return s_binder_PlannerPanelTitle;
            }

            s_binder_PlannerPanelTitle = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "PanelTitle",
                GetPlannerPanelTitle,
                null,
                typeof(string));
            return s_binder_PlannerPanelTitle;
        }
        /// <summary>
        /// Returns the planner's close command. Its reported type is the non-generic IRelayCommand,
        /// so unlike OpenNewAppointmentForDayCommand no parameter type is declared.
        /// </summary>
        private static object GetPlannerClosePanelCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).ClosePanelCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_PlannerClosePanelCommand;
        /// <summary>
        /// Builds and caches the ClosePanelCommand descriptor with a null setter; a command is only
        /// read from the planner, not replaced from the view.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfn()
        {
            if (s_binder_PlannerClosePanelCommand is not null)
            {
                return s_binder_PlannerClosePanelCommand;
            }

            s_binder_PlannerClosePanelCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "ClosePanelCommand",
                GetPlannerClosePanelCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IRelayCommand));
            return s_binder_PlannerClosePanelCommand;
        }
        /// <summary>
        /// Returns the planner's current AppointmentDetail object, or null if none is set; the
        /// reference cast on the target passes null through, but member access on a null target
        /// throws NullReferenceException.
        /// </summary>
        private static object GetPlannerAppointmentDetail(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).AppointmentDetail;
        }
        /// <summary>
        /// A reference cast lets a null value through, so a binding can clear AppointmentDetail.
        /// Any object that is not an AppointmentDetailViewModel throws InvalidCastException before
        /// the assignment.
        /// </summary>
        private static void SetPlannerAppointmentDetail(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).AppointmentDetail = (global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.AppointmentDetailViewModel)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_PlannerAppointmentDetail;
        /// <summary>
        /// Two-way descriptor for the planner's detail view model. The typeof argument and the cast
        /// in the setter name the same type, so the reported type matches what writes accept.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfq()
        {
            if (s_binder_PlannerAppointmentDetail is not null)
            {
                return s_binder_PlannerAppointmentDetail;
            }

            s_binder_PlannerAppointmentDetail = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "AppointmentDetail",
                GetPlannerAppointmentDetail,
                SetPlannerAppointmentDetail,
                typeof(global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.AppointmentDetailViewModel));
            return s_binder_PlannerAppointmentDetail;
        }
        /// <summary>
        /// Returns the planner's AppointmentEdit view model; the value is returned as is, with no
        /// copy, because it is a reference held by the planner.
        /// </summary>
        private static object GetPlannerAppointmentEdit(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).AppointmentEdit;
        }
        /// <summary>
        /// Casts to AppointmentEditViewModel before assigning; null clears the property, and a view
        /// model of another type throws InvalidCastException.
        /// </summary>
        private static void SetPlannerAppointmentEdit(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).AppointmentEdit = (global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.AppointmentEditViewModel)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_PlannerAppointmentEdit;
        /// <summary>
        /// Caches and returns the AppointmentEdit descriptor, built with both delegates so the
        /// planner's edit view model can be replaced through a binding.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gft()
        {
            if (s_binder_PlannerAppointmentEdit is not null)
            {
                return s_binder_PlannerAppointmentEdit;
            }

            s_binder_PlannerAppointmentEdit = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "AppointmentEdit",
                GetPlannerAppointmentEdit,
                SetPlannerAppointmentEdit,
                typeof(global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.AppointmentEditViewModel));
            return s_binder_PlannerAppointmentEdit;
        }
        /// <summary>
        /// Returns the object held in AppointmentReschedule, whose type is
        /// RescheduleDialogViewModel rather than a type named after the property.
        /// </summary>
        private static object GetPlannerAppointmentReschedule(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).AppointmentReschedule;
        }
        /// <summary>
        /// The property name and its type differ, so this cast names RescheduleDialogViewModel
        /// explicitly. Null is accepted and clears the dialog; any other type throws
        /// InvalidCastException.
        /// </summary>
        private static void SetPlannerAppointmentReschedule(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).AppointmentReschedule = (global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.RescheduleDialogViewModel)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_PlannerAppointmentReschedule;
        /// <summary>
        /// If the property's type changes, the setter cast above and the typeof argument here must
        /// change together; otherwise the descriptor reports one type while writes demand another.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfw()
        {
            if (s_binder_PlannerAppointmentReschedule is not null)
            {
                return s_binder_PlannerAppointmentReschedule;
            }

            s_binder_PlannerAppointmentReschedule = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "AppointmentReschedule",
                GetPlannerAppointmentReschedule,
                SetPlannerAppointmentReschedule,
                typeof(global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.RescheduleDialogViewModel));
            return s_binder_PlannerAppointmentReschedule;
        }
        /// <summary>
        /// Returns the planner's AppointmentOutcomeRecord, typed as RecordOutcomeDialogViewModel.
        /// </summary>
        private static object GetPlannerAppointmentOutcomeRecord(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).AppointmentOutcomeRecord;
        }
        /// <summary>
        /// Accepts null or a RecordOutcomeDialogViewModel; any other object fails the cast before
        /// the planner is touched, so the property keeps its old value in that case.
        /// </summary>
        private static void SetPlannerAppointmentOutcomeRecord(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel)a).AppointmentOutcomeRecord = (global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.RecordOutcomeDialogViewModel)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_PlannerAppointmentOutcomeRecord;
        /// <summary>
        /// Builds the writable outcome descriptor once and hands back the cached instance
        /// afterwards.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gfz()
        {
            if (s_binder_PlannerAppointmentOutcomeRecord is not null)
            {
                return s_binder_PlannerAppointmentOutcomeRecord;
            }

            s_binder_PlannerAppointmentOutcomeRecord = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "AppointmentOutcomeRecord",
                GetPlannerAppointmentOutcomeRecord,
                SetPlannerAppointmentOutcomeRecord,
                typeof(global::Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.RecordOutcomeDialogViewModel));
            return s_binder_PlannerAppointmentOutcomeRecord;
        }
        /// <summary>
        /// Returns the catalog's LoadCommand instance. Running and awaiting it belongs to the
        /// command itself; the descriptor only hands the object to the binding.
        /// </summary>
        private static object GetCatalogLoadCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).LoadCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogLoadCommand;
        /// <summary>
        /// The reported type is IAsyncRelayCommand, the asynchronous form, unlike the plain
        /// IRelayCommand descriptors for the edit and new commands.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggb()
        {
            if (s_binder_CatalogLoadCommand is not null)
            {
                return s_binder_CatalogLoadCommand;
            }

            s_binder_CatalogLoadCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "LoadCommand",
                GetCatalogLoadCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
            return s_binder_CatalogLoadCommand;
        }
        /// <summary>
        /// Returns the catalog's command for editing a category, typed as plain IRelayCommand.
        /// </summary>
        private static object GetCatalogEditCategoryCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).EditCategoryCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogEditCategoryCommand;
        /// <summary>
        /// Read-only descriptor; commands are exposed for the view to invoke, not to assign, so the
        /// setter slot is null.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggd()
        {
            if (s_binder_CatalogEditCategoryCommand is not null)
            {
                return s_binder_CatalogEditCategoryCommand;
            }

            s_binder_CatalogEditCategoryCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "EditCategoryCommand",
                GetCatalogEditCategoryCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IRelayCommand));
            return s_binder_CatalogEditCategoryCommand;
        }
        /// <summary>
        /// Boxes the catalog's HasSelectedCategory flag.
        /// </summary>
        private static object GetCatalogHasSelectedCategory(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).HasSelectedCategory;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogHasSelectedCategory;
        /// <summary>
        /// No setter is passed, so a binding can read HasSelectedCategory but any attempt to write
        /// it through this descriptor is not carried to the catalog.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggf()
        {
            if (s_binder_CatalogHasSelectedCategory is not null)
            {
                return s_binder_CatalogHasSelectedCategory;
            }

            s_binder_CatalogHasSelectedCategory = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "HasSelectedCategory",
                GetCatalogHasSelectedCategory,
                null,
                typeof(bool));
            return s_binder_CatalogHasSelectedCategory;
        }
        /// <summary>
        /// Returns the catalog's NewCategoryCommand, reported below as IRelayCommand.
        /// </summary>
        private static object GetCatalogNewCategoryCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).NewCategoryCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogNewCategoryCommand;
        /// <summary>
        /// Caches the NewCategoryCommand descriptor on the first call.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggh()
        {
            if (s_binder_CatalogNewCategoryCommand is not null)
            {
                return s_binder_CatalogNewCategoryCommand;
            }

            s_binder_CatalogNewCategoryCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "NewCategoryCommand",
                GetCatalogNewCategoryCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IRelayCommand));
            return s_binder_CatalogNewCategoryCommand;
        }
        /// <summary>
        /// Returns the catalog's Categories collection itself, not a copy.
        /// </summary>
        private static object GetCatalogCategories(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).Categories;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogCategories;
        /// <summary>
        /// The descriptor is read-only, so the collection reference cannot be replaced through the
        /// binding. ObservableCollection raises its own CollectionChanged, so items added or
        /// removed still reach the view without this descriptor.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggj()
        {
            if (s_binder_CatalogCategories is not null)
            {
                return s_binder_CatalogCategories;
            }

            s_binder_CatalogCategories = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Categories",
                GetCatalogCategories,
                null,
                typeof(global::System.Collections.ObjectModel.ObservableCollection<global::Lorrenix.Application.Catalog.CategoryDto>));
            return s_binder_CatalogCategories;
        }
        /// <summary>
        /// Returns the catalog's SelectedCategory, which may be null when nothing is selected.
        /// </summary>
        private static object GetCatalogSelectedCategory(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).SelectedCategory;
        }
        /// <summary>
        /// Null passes the reference cast, so clearing a selection writes null into the catalog; a
        /// non-CategoryDto value throws InvalidCastException.
        /// </summary>
        private static void SetCatalogSelectedCategory(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).SelectedCategory = (global::Lorrenix.Application.Catalog.CategoryDto)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogSelectedCategory;
        /// <summary>
        /// Two-way descriptor, so a list control can push its selection back into the catalog.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggm()
        {
            if (s_binder_CatalogSelectedCategory is not null)
            {
                return s_binder_CatalogSelectedCategory;
            }

            s_binder_CatalogSelectedCategory = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "SelectedCategory",
                GetCatalogSelectedCategory,
                SetCatalogSelectedCategory,
                typeof(global::Lorrenix.Application.Catalog.CategoryDto));
            return s_binder_CatalogSelectedCategory;
        }
        /// <summary>
        /// Reads Name straight from a CategoryDto item.
        /// </summary>
        private static object GetCategoryDtoName(object a)
        {
            return ((global::Lorrenix.Application.Catalog.CategoryDto)a).Name;
        }
        /// <summary>
        /// Modifying a member through an unboxing cast is not allowed in C#, so CategoryDto must be
        /// a class. The assignment therefore lands on the same DTO instance the target refers to,
        /// not on a copy.
        /// </summary>
        private static void SetCategoryDtoName(object a, object value)
        {
            ((global::Lorrenix.Application.Catalog.CategoryDto)a).Name = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryDtoName;
        /// <summary>
        /// Three descriptors in this class carry the name "Name": this one and those for the
        /// category and product forms. Each keeps its own getter because each casts to a different
        /// type, so they cannot be swapped.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggp()
        {
            if (s_binder_CategoryDtoName is not null)
            {
                return s_binder_CategoryDtoName;
            }

            s_binder_CategoryDtoName = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Name",
                GetCategoryDtoName,
                SetCategoryDtoName,
                typeof(string));
            return s_binder_CategoryDtoName;
        }
        /// <summary>
        /// Reads Description from a CategoryDto; the string is returned as stored, null included.
        /// </summary>
        private static object GetCategoryDtoDescription(object a)
        {
            return ((global::Lorrenix.Application.Catalog.CategoryDto)a).Description;
        }
        /// <summary>
        /// Stores the string as given, null included; the (string) cast throws InvalidCastException
        /// for any non-string value.
        /// </summary>
        private static void SetCategoryDtoDescription(object a, object value)
        {
            ((global::Lorrenix.Application.Catalog.CategoryDto)a).Description = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryDtoDescription;
        /// <summary>
        /// Like "Name", the name "Description" appears on three descriptors here, for CategoryDto,
        /// CategoryFormViewModel and ProductFormViewModel, each tied to its own target type.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggs()
        {
            if (s_binder_CategoryDtoDescription is not null)
            {
                return s_binder_CategoryDtoDescription;
            }

            s_binder_CategoryDtoDescription = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Description",
                GetCategoryDtoDescription,
                SetCategoryDtoDescription,
                typeof(string));
            return s_binder_CategoryDtoDescription;
        }
        /// <summary>
        /// Boxes the catalog's ShowCategoryForm flag.
        /// </summary>
        private static object GetCatalogShowCategoryForm(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).ShowCategoryForm;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogShowCategoryForm;
        /// <summary>
        /// Read-only bool descriptor; the view follows this flag but cannot set it through the
        /// binding.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggu()
        {
            if (s_binder_CatalogShowCategoryForm is not null)
            {
                return s_binder_CatalogShowCategoryForm;
            }

            s_binder_CatalogShowCategoryForm = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "ShowCategoryForm",
                GetCatalogShowCategoryForm,
                null,
                typeof(bool));
            return s_binder_CatalogShowCategoryForm;
        }
        /// <summary>
        /// Boxes ShowProductForm, the product counterpart of ShowCategoryForm.
        /// </summary>
        private static object GetCatalogShowProductForm(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).ShowProductForm;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogShowProductForm;
        /// <summary>
        /// Built with a null setter, matching the ShowCategoryForm descriptor.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggw()
        {
            if (s_binder_CatalogShowProductForm is not null)
            {
                return s_binder_CatalogShowProductForm;
            }

            s_binder_CatalogShowProductForm = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "ShowProductForm",
                GetCatalogShowProductForm,
                null,
                typeof(bool));
            return s_binder_CatalogShowProductForm;
        }
        /// <summary>
        /// Returns the catalog's ArchiveProductCommand instance.
        /// </summary>
        private static object GetCatalogArchiveProductCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).ArchiveProductCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogArchiveProductCommand;
        /// <summary>
        /// Reported as IAsyncRelayCommand, so a bound control works with the asynchronous command
        /// interface.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ggy()
        {
            if (s_binder_CatalogArchiveProductCommand is not null)
            {
                return s_binder_CatalogArchiveProductCommand;
            }

            s_binder_CatalogArchiveProductCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "ArchiveProductCommand",
                GetCatalogArchiveProductCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
            return s_binder_CatalogArchiveProductCommand;
        }
        /// <summary>
        /// Boxes the catalog's HasSelectedProduct flag.
        /// </summary>
        private static object GetCatalogHasSelectedProduct(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).HasSelectedProduct;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogHasSelectedProduct;
        /// <summary>
        /// Read-only bool descriptor, the product counterpart of ggf.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gha()
        {
            if (s_binder_CatalogHasSelectedProduct is not null)
            {
                return s_binder_CatalogHasSelectedProduct;
            }

            s_binder_CatalogHasSelectedProduct = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "HasSelectedProduct",
                GetCatalogHasSelectedProduct,
                null,
                typeof(bool));
            return s_binder_CatalogHasSelectedProduct;
        }
        /// <summary>
        /// Returns the catalog's EditProductCommand.
        /// </summary>
        private static object GetCatalogEditProductCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).EditProductCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogEditProductCommand;
        /// <summary>
        /// Caches the EditProductCommand descriptor, built with no setter.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghc()
        {
            if (s_binder_CatalogEditProductCommand is not null)
            {
                return s_binder_CatalogEditProductCommand;
            }

            s_binder_CatalogEditProductCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "EditProductCommand",
                GetCatalogEditProductCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IRelayCommand));
            return s_binder_CatalogEditProductCommand;
        }
        /// <summary>
        /// Returns the catalog's NewProductCommand.
        /// </summary>
        private static object GetCatalogNewProductCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).NewProductCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogNewProductCommand;
        /// <summary>
        /// Read-only command descriptor, built once and reused.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghe()
        {
            if (s_binder_CatalogNewProductCommand is not null)
            {
                return s_binder_CatalogNewProductCommand;
            }

            s_binder_CatalogNewProductCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "NewProductCommand",
                GetCatalogNewProductCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IRelayCommand));
            return s_binder_CatalogNewProductCommand;
        }
        /// <summary>
        /// Returns the ProductFormViewModel held by the catalog, or null.
        /// </summary>
        private static object GetCatalogProductForm(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).ProductForm;
        }
        /// <summary>
        /// Accepts null or a ProductFormViewModel; a CategoryFormViewModel passed here by mistake
        /// throws InvalidCastException.
        /// </summary>
        private static void SetCatalogProductForm(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).ProductForm = (global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogProductForm;
        /// <summary>
        /// Two-way descriptor for the catalog's ProductForm, typed to match the setter's cast.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghh()
        {
            if (s_binder_CatalogProductForm is not null)
            {
                return s_binder_CatalogProductForm;
            }

            s_binder_CatalogProductForm = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "ProductForm",
                GetCatalogProductForm,
                SetCatalogProductForm,
                typeof(global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel));
            return s_binder_CatalogProductForm;
        }
        /// <summary>
        /// Returns the catalog's Products collection itself.
        /// </summary>
        private static object GetCatalogProducts(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).Products;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogProducts;
        /// <summary>
        /// Read-only: the collection reference stays fixed through the binding, while item changes
        /// travel through the ObservableCollection's own notifications.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghj()
        {
            if (s_binder_CatalogProducts is not null)
            {
                return s_binder_CatalogProducts;
            }

            s_binder_CatalogProducts = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Products",
                GetCatalogProducts,
                null,
                typeof(global::System.Collections.ObjectModel.ObservableCollection<global::Lorrenix.Application.Catalog.ProductDto>));
            return s_binder_CatalogProducts;
        }
        /// <summary>
        /// Returns the selected ProductDto, or null when none is selected.
        /// </summary>
        private static object GetCatalogSelectedProduct(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).SelectedProduct;
        }
        /// <summary>
        /// Null clears the catalog's selection; any object other than a ProductDto throws
        /// InvalidCastException.
        /// </summary>
        private static void SetCatalogSelectedProduct(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).SelectedProduct = (global::Lorrenix.Application.Catalog.ProductDto)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogSelectedProduct;
        /// <summary>
        /// Two-way descriptor so a product list can write its selection back.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghm()
        {
            if (s_binder_CatalogSelectedProduct is not null)
            {
                return s_binder_CatalogSelectedProduct;
            }

            s_binder_CatalogSelectedProduct = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "SelectedProduct",
                GetCatalogSelectedProduct,
                SetCatalogSelectedProduct,
                typeof(global::Lorrenix.Application.Catalog.ProductDto));
            return s_binder_CatalogSelectedProduct;
        }
        /// <summary>
        /// Reads InternalCode from a ProductDto item.
        /// </summary>
        private static object GetProductDtoInternalCode(object a)
        {
            return ((global::Lorrenix.Application.Catalog.ProductDto)a).InternalCode;
        }
        /// <summary>
        /// Stores the string on the ProductDto instance the target refers to, null allowed.
        /// </summary>
        private static void SetProductDtoInternalCode(object a, object value)
        {
            ((global::Lorrenix.Application.Catalog.ProductDto)a).InternalCode = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductDtoInternalCode;
        /// <summary>
        /// "InternalCode" also names a ProductFormViewModel descriptor further down; the two differ
        /// only in the target type their delegates cast to.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghp()
        {
            if (s_binder_ProductDtoInternalCode is not null)
            {
                return s_binder_ProductDtoInternalCode;
            }

            s_binder_ProductDtoInternalCode = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "InternalCode",
                GetProductDtoInternalCode,
                SetProductDtoInternalCode,
                typeof(string));
            return s_binder_ProductDtoInternalCode;
        }
        /// <summary>
        /// Reads UnitOfMeasure from a ProductDto.
        /// </summary>
        private static object GetProductDtoUnitOfMeasure(object a)
        {
            return ((global::Lorrenix.Application.Catalog.ProductDto)a).UnitOfMeasure;
        }
        /// <summary>
        /// Writes the text as given; no check is made on what unit it names.
        /// </summary>
        private static void SetProductDtoUnitOfMeasure(object a, object value)
        {
            ((global::Lorrenix.Application.Catalog.ProductDto)a).UnitOfMeasure = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductDtoUnitOfMeasure;
        /// <summary>
        /// Writable string descriptor for ProductDto.UnitOfMeasure.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghs()
        {
            if (s_binder_ProductDtoUnitOfMeasure is not null)
            {
                return s_binder_ProductDtoUnitOfMeasure;
            }

            s_binder_ProductDtoUnitOfMeasure = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "UnitOfMeasure",
                GetProductDtoUnitOfMeasure,
                SetProductDtoUnitOfMeasure,
                typeof(string));
            return s_binder_ProductDtoUnitOfMeasure;
        }
        /// <summary>
        /// Boxes the product's DefaultUnitPrice as a decimal.
        /// </summary>
        private static object GetProductDtoDefaultUnitPrice(object a)
        {
            return ((global::Lorrenix.Application.Catalog.ProductDto)a).DefaultUnitPrice;
        }
        /// <summary>
        /// The value must arrive already boxed as decimal, such as 9.99m. A boxed double 9.99 or
        /// int 10 fails the unbox with InvalidCastException, even though C# converts both numbers
        /// to decimal in ordinary code.
        /// </summary>
        private static void SetProductDtoDefaultUnitPrice(object a, object value)
        {
            ((global::Lorrenix.Application.Catalog.ProductDto)a).DefaultUnitPrice = (decimal)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductDtoDefaultUnitPrice;
        /// <summary>
        /// Reports decimal as the property type, so a binding that converts input should produce a
        /// decimal before writing.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghv()
        {
            if (s_binder_ProductDtoDefaultUnitPrice is not null)
            {
                return s_binder_ProductDtoDefaultUnitPrice;
            }

            s_binder_ProductDtoDefaultUnitPrice = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "DefaultUnitPrice",
                GetProductDtoDefaultUnitPrice,
                SetProductDtoDefaultUnitPrice,
                typeof(decimal));
            return s_binder_ProductDtoDefaultUnitPrice;
        }
        /// <summary>
        /// Boxes VatRate as a decimal.
        /// </summary>
        private static object GetProductDtoVatRate(object a)
        {
            return ((global::Lorrenix.Application.Catalog.ProductDto)a).VatRate;
        }
        /// <summary>
        /// Same exact-type rule as DefaultUnitPrice: 10m is accepted, while a boxed int 10 is
        /// rejected with InvalidCastException.
        /// </summary>
        private static void SetProductDtoVatRate(object a, object value)
        {
            ((global::Lorrenix.Application.Catalog.ProductDto)a).VatRate = (decimal)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductDtoVatRate;
        /// <summary>
        /// Writable decimal descriptor for ProductDto.VatRate.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo ghy()
        {
            if (s_binder_ProductDtoVatRate is not null)
            {
                return s_binder_ProductDtoVatRate;
            }

            s_binder_ProductDtoVatRate = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "VatRate",
                GetProductDtoVatRate,
                SetProductDtoVatRate,
                typeof(decimal));
            return s_binder_ProductDtoVatRate;
        }
        /// <summary>
        /// Reads VatNature, a string on ProductDto.
        /// </summary>
        private static object GetProductDtoVatNature(object a)
        {
            return ((global::Lorrenix.Application.Catalog.ProductDto)a).VatNature;
        }
        /// <summary>
        /// Stores the string unchanged, null included.
        /// </summary>
        private static void SetProductDtoVatNature(object a, object value)
        {
            ((global::Lorrenix.Application.Catalog.ProductDto)a).VatNature = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductDtoVatNature;
        /// <summary>
        /// Writable string descriptor for VatNature.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gib()
        {
            if (s_binder_ProductDtoVatNature is not null)
            {
                return s_binder_ProductDtoVatNature;
            }

            s_binder_ProductDtoVatNature = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "VatNature",
                GetProductDtoVatNature,
                SetProductDtoVatNature,
                typeof(string));
            return s_binder_ProductDtoVatNature;
        }
        /// <summary>
        /// Reads CategoryName, a plain string on ProductDto rather than a CategoryDto reference.
        /// </summary>
        private static object GetProductDtoCategoryName(object a)
        {
            return ((global::Lorrenix.Application.Catalog.ProductDto)a).CategoryName;
        }
        /// <summary>
        /// Assigns only the string; this path takes no CategoryDto object, unlike the
        /// SelectedCategory descriptors.
        /// </summary>
        private static void SetProductDtoCategoryName(object a, object value)
        {
            ((global::Lorrenix.Application.Catalog.ProductDto)a).CategoryName = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductDtoCategoryName;
        /// <summary>
        /// Writable string descriptor for ProductDto.CategoryName.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gie()
        {
            if (s_binder_ProductDtoCategoryName is not null)
            {
                return s_binder_ProductDtoCategoryName;
            }

            s_binder_ProductDtoCategoryName = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "CategoryName",
                GetProductDtoCategoryName,
                SetProductDtoCategoryName,
                typeof(string));
            return s_binder_ProductDtoCategoryName;
        }
        /// <summary>
        /// Returns the catalog's CategoryFormViewModel, or null.
        /// </summary>
        private static object GetCatalogCategoryForm(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).CategoryForm;
        }
        /// <summary>
        /// Null clears the form; any other type throws InvalidCastException before the catalog
        /// changes.
        /// </summary>
        private static void SetCatalogCategoryForm(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CatalogViewModel)a).CategoryForm = (global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CatalogCategoryForm;
        /// <summary>
        /// Two-way descriptor for CategoryForm, the category counterpart of ghh.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gih()
        {
            if (s_binder_CatalogCategoryForm is not null)
            {
                return s_binder_CatalogCategoryForm;
            }

            s_binder_CatalogCategoryForm = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "CategoryForm",
                GetCatalogCategoryForm,
                SetCatalogCategoryForm,
                typeof(global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel));
            return s_binder_CatalogCategoryForm;
        }
        /// <summary>
        /// Returns the category form's Title string.
        /// </summary>
        private static object GetCategoryFormTitle(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).Title;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryFormTitle;
        /// <summary>
        /// Read-only: the setter slot is null, so the title cannot be written through this
        /// descriptor.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gij()
        {
            if (s_binder_CategoryFormTitle is not null)
            {
                return s_binder_CategoryFormTitle;
            }

            s_binder_CategoryFormTitle = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Title",
                GetCategoryFormTitle,
                null,
                typeof(string));
            return s_binder_CategoryFormTitle;
        }
        /// <summary>
        /// Reads Name from a CategoryFormViewModel, not from a CategoryDto.
        /// </summary>
        private static object GetCategoryFormName(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).Name;
        }
        /// <summary>
        /// Writes the edited name into the form view model; the (string) cast accepts null.
        /// </summary>
        private static void SetCategoryFormName(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).Name = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryFormName;
        /// <summary>
        /// Writable descriptor whose delegates cast to CategoryFormViewModel; using ggp on a form
        /// target instead would throw InvalidCastException.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gim()
        {
            if (s_binder_CategoryFormName is not null)
            {
                return s_binder_CategoryFormName;
            }

            s_binder_CategoryFormName = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Name",
                GetCategoryFormName,
                SetCategoryFormName,
                typeof(string));
            return s_binder_CategoryFormName;
        }
        /// <summary>
        /// Reads the category form's Description.
        /// </summary>
        private static object GetCategoryFormDescription(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).Description;
        }
        /// <summary>
        /// Stores the text into the form, null allowed.
        /// </summary>
        private static void SetCategoryFormDescription(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).Description = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryFormDescription;
        /// <summary>
        /// Writable string descriptor for CategoryFormViewModel.Description.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gip()
        {
            if (s_binder_CategoryFormDescription is not null)
            {
                return s_binder_CategoryFormDescription;
            }

            s_binder_CategoryFormDescription = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Description",
                GetCategoryFormDescription,
                SetCategoryFormDescription,
                typeof(string));
            return s_binder_CategoryFormDescription;
        }
        /// <summary>
        /// Boxes the form's SortOrder int.
        /// </summary>
        private static object GetCategoryFormSortOrder(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).SortOrder;
        }
        /// <summary>
        /// (int)value requires a boxed int. A boxed long or the text "3" from an input box throws
        /// InvalidCastException, so input has to be converted to int before it reaches this setter.
        /// </summary>
        private static void SetCategoryFormSortOrder(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).SortOrder = (int)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryFormSortOrder;
        /// <summary>
        /// Reports int, so a binding converter should produce an int before writing.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gis()
        {
            if (s_binder_CategoryFormSortOrder is not null)
            {
                return s_binder_CategoryFormSortOrder;
            }

            s_binder_CategoryFormSortOrder = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "SortOrder",
                GetCategoryFormSortOrder,
                SetCategoryFormSortOrder,
                typeof(int));
            return s_binder_CategoryFormSortOrder;
        }
        /// <summary>
        /// Reads the form's ErrorMessage; null is returned as is.
        /// </summary>
        private static object GetCategoryFormErrorMessage(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).ErrorMessage;
        }
        /// <summary>
        /// Writable, so the message can be set or cleared with null through a binding.
        /// </summary>
        private static void SetCategoryFormErrorMessage(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).ErrorMessage = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryFormErrorMessage;
        /// <summary>
        /// Caches the ErrorMessage descriptor on its first call.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo giv()
        {
            if (s_binder_CategoryFormErrorMessage is not null)
            {
                return s_binder_CategoryFormErrorMessage;
            }

            s_binder_CategoryFormErrorMessage = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "ErrorMessage",
                GetCategoryFormErrorMessage,
                SetCategoryFormErrorMessage,
                typeof(string));
            return s_binder_CategoryFormErrorMessage;
        }
        /// <summary>
        /// Returns the category form's CancelCommand.
        /// </summary>
        private static object GetCategoryFormCancelCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).CancelCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryFormCancelCommand;
        /// <summary>
        /// Read-only command descriptor reporting plain IRelayCommand.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gix()
        {
            if (s_binder_CategoryFormCancelCommand is not null)
            {
                return s_binder_CategoryFormCancelCommand;
            }

            s_binder_CategoryFormCancelCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "CancelCommand",
                GetCategoryFormCancelCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IRelayCommand));
            return s_binder_CategoryFormCancelCommand;
        }
        /// <summary>
        /// Returns the category form's SaveCommand.
        /// </summary>
        private static object GetCategoryFormSaveCommand(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).SaveCommand;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryFormSaveCommand;
        /// <summary>
        /// Reported as IAsyncRelayCommand, unlike CancelCommand, which is synchronous.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo giz()
        {
            if (s_binder_CategoryFormSaveCommand is not null)
            {
                return s_binder_CategoryFormSaveCommand;
            }

            s_binder_CategoryFormSaveCommand = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "SaveCommand",
                GetCategoryFormSaveCommand,
                null,
                typeof(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
            return s_binder_CategoryFormSaveCommand;
        }
        /// <summary>
        /// Boxes the form's IsSaving flag.
        /// </summary>
        private static object GetCategoryFormIsSaving(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).IsSaving;
        }
        /// <summary>
        /// Accepts only a boxed bool; null throws NullReferenceException and any other type throws
        /// InvalidCastException.
        /// </summary>
        private static void SetCategoryFormIsSaving(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.CategoryFormViewModel)a).IsSaving = (bool)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_CategoryFormIsSaving;
        /// <summary>
        /// Both delegates are passed, so unlike the read-only flags on the catalog, IsSaving can be
        /// written through a binding.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gjc()
        {
            if (s_binder_CategoryFormIsSaving is not null)
            {
                return s_binder_CategoryFormIsSaving;
            }

            s_binder_CategoryFormIsSaving = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "IsSaving",
                GetCategoryFormIsSaving,
                SetCategoryFormIsSaving,
                typeof(bool));
            return s_binder_CategoryFormIsSaving;
        }
        /// <summary>
        /// Returns the product form's Title string.
        /// </summary>
        private static object GetProductFormTitle(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).Title;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductFormTitle;
        /// <summary>
        /// Read-only, mirroring the category form's Title descriptor gij.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gje()
        {
            if (s_binder_ProductFormTitle is not null)
            {
                return s_binder_ProductFormTitle;
            }

            s_binder_ProductFormTitle = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Title",
                GetProductFormTitle,
                null,
                typeof(string));
            return s_binder_ProductFormTitle;
        }
        /// <summary>
        /// Returns the product form's own Categories collection.
        /// </summary>
        private static object GetProductFormCategories(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).Categories;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductFormCategories;
        /// <summary>
        /// Same name and element type as ggj, but the getter casts to ProductFormViewModel, so
        /// using ggj on a product form target would throw InvalidCastException.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gjg()
        {
            if (s_binder_ProductFormCategories is not null)
            {
                return s_binder_ProductFormCategories;
            }

            s_binder_ProductFormCategories = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Categories",
                GetProductFormCategories,
                null,
                typeof(global::System.Collections.ObjectModel.ObservableCollection<global::Lorrenix.Application.Catalog.CategoryDto>));
            return s_binder_ProductFormCategories;
        }
        /// <summary>
        /// Returns the category chosen in the product form, or null.
        /// </summary>
        private static object GetProductFormSelectedCategory(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).SelectedCategory;
        }
        /// <summary>
        /// Null clears the choice; any object other than a CategoryDto throws InvalidCastException.
        /// </summary>
        private static void SetProductFormSelectedCategory(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).SelectedCategory = (global::Lorrenix.Application.Catalog.CategoryDto)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductFormSelectedCategory;
        /// <summary>
        /// Two-way descriptor so the product form's category picker can write its selection back.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gjj()
        {
            if (s_binder_ProductFormSelectedCategory is not null)
            {
                return s_binder_ProductFormSelectedCategory;
            }

            s_binder_ProductFormSelectedCategory = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "SelectedCategory",
                GetProductFormSelectedCategory,
                SetProductFormSelectedCategory,
                typeof(global::Lorrenix.Application.Catalog.CategoryDto));
            return s_binder_ProductFormSelectedCategory;
        }
        /// <summary>
        /// Reads the product form's Name.
        /// </summary>
        private static object GetProductFormName(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).Name;
        }
        /// <summary>
        /// Stores the text into the product form, null allowed.
        /// </summary>
        private static void SetProductFormName(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).Name = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductFormName;
        /// <summary>
        /// The third "Name" descriptor, bound to ProductFormViewModel targets.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gjm()
        {
            if (s_binder_ProductFormName is not null)
            {
                return s_binder_ProductFormName;
            }

            s_binder_ProductFormName = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Name",
                GetProductFormName,
                SetProductFormName,
                typeof(string));
            return s_binder_ProductFormName;
        }
        /// <summary>
        /// Reads the product form's Description.
        /// </summary>
        private static object GetProductFormDescription(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).Description;
        }
        /// <summary>
        /// Stores the text as given.
        /// </summary>
        private static void SetProductFormDescription(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).Description = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductFormDescription;
        /// <summary>
        /// Writable string descriptor for ProductFormViewModel.Description.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gjp()
        {
            if (s_binder_ProductFormDescription is not null)
            {
                return s_binder_ProductFormDescription;
            }

            s_binder_ProductFormDescription = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "Description",
                GetProductFormDescription,
                SetProductFormDescription,
                typeof(string));
            return s_binder_ProductFormDescription;
        }
        /// <summary>
        /// Reads UnitOfMeasure from the product form.
        /// </summary>
        private static object GetProductFormUnitOfMeasure(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).UnitOfMeasure;
        }
        /// <summary>
        /// Writes the text unchanged into the form.
        /// </summary>
        private static void SetProductFormUnitOfMeasure(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).UnitOfMeasure = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductFormUnitOfMeasure;
        /// <summary>
        /// Writable string descriptor whose delegates cast to ProductFormViewModel, not ProductDto.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gjs()
        {
            if (s_binder_ProductFormUnitOfMeasure is not null)
            {
                return s_binder_ProductFormUnitOfMeasure;
            }

            s_binder_ProductFormUnitOfMeasure = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "UnitOfMeasure",
                GetProductFormUnitOfMeasure,
                SetProductFormUnitOfMeasure,
                typeof(string));
            return s_binder_ProductFormUnitOfMeasure;
        }
        /// <summary>
        /// Reads the product form's InternalCode.
        /// </summary>
        private static object GetProductFormInternalCode(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).InternalCode;
        }
        /// <summary>
        /// Stores the code string as given, null allowed.
        /// </summary>
        private static void SetProductFormInternalCode(object a, object value)
        {
            ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).InternalCode = (string)value;
        }

        private static global::Avalonia.Data.Core.IPropertyInfo s_binder_ProductFormInternalCode;
        /// <summary>
        /// Writable descriptor; its ProductDto counterpart is ghp.
        /// </summary>
        public static global::Avalonia.Data.Core.IPropertyInfo gjv()
        {
            if (s_binder_ProductFormInternalCode is not null)
            {
                return s_binder_ProductFormInternalCode;
            }

            s_binder_ProductFormInternalCode = new global::Avalonia.Data.Core.ClrPropertyInfo(
                "InternalCode",
                GetProductFormInternalCode,
                SetProductFormInternalCode,
                typeof(string));
            return s_binder_ProductFormInternalCode;
        }
        /// <summary>
        /// Boxes the form's DefaultUnitPrice. The box takes the property's declared type, so
        /// whatever reads it must unbox to that exact type.
        /// </summary>
        private static object GetProductFormDefaultUnitPrice(object a)
        {
            return ((global::Lorrenix.Infrastructure.Presentation.ViewModels.Catalog.ProductFormViewModel)a).DefaultUnitPrice;
        }
    }
}
