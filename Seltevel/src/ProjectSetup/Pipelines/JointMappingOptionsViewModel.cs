/*
 * Edits the weld and bend joint-mapping settings of a MappingOptions object held by a
 * JointMappingOptionsViewParam. Initialize builds both field lists from the feature definitions,
 * sorted by title, and marks the ones named in CustomWeldFields and CustomBendFields as selected.
 * Add and remove commands toggle IsSelected, appending a field when its title is new, and write
 * the selected titles back into Options. Order commands move the current field past its nearest
 * selected neighbour. ViewParam and its Options must be set before Initialize, any setter or any
 * command runs, since those reach Options directly.
 */
using System;
namespace Seltevel.ProjectSetup.Pipelines
{
    using Seltevel.Common;
    using Fusion;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using FenraLor.Pipelines.API;
    /// <summary>
    /// Carries the inputs: the options object that all edits are written into, the feature
    /// definitions that supply field titles, and the flags read through IsEnableWeld and
    /// IsEnableBend.
    /// </summary>
    public class JointMappingOptionsViewParam
    {
        public bool IsEnableWeld { get; set; } = true;
        public bool IsEnableBend { get; set; } = true;

        public MappingOptions Options { get; set; }
        public AttributeLinkingOptions AttributeLinkingOptions { get; set; }
        public IList<FxlFeatureDefinition> FeatureDefinitions { get; set; }
    }
    public class JointMappingOptionsViewModel : ViewModel
    {
        private readonly ILogger log;

        public JointMappingOptionsViewModel(ILogger log)
        {
            this.log = log;
        }

        /// <summary>
        /// Must be set before Initialize and before any setter or command runs, since Options and
        /// the enable flags are read through it.
        /// </summary>
        public JointMappingOptionsViewParam ViewParam { get; set; }

        /// <summary>
        /// A read-through rather than a copy, so every setter below changes the MappingOptions
        /// object held by ViewParam.
        /// </summary>
        public MappingOptions Options => ViewParam?.Options;

        /// <summary>
        /// The getter falls back to false while ViewParam or its Options is null; the setter writes
        /// straight into Options and needs it present.
        /// </summary>
        public bool WarnIfJointMissing
        {
            get => Options?.WarnIfJointMissing ?? false;
            set
            {
                this.Options.WarnIfJointMissing = value;
                this.RaisePropertyChanged();
            }
        }

        public bool DefaultNextJointID
        {
            get => Options?.DefaultNextJointID ?? false;
            set
            {
                this.Options.DefaultNextJointID = value;
                this.RaisePropertyChanged();
            }
        }

        public MappingIDGeneration SelectedIDGeneration
        {
            // Falls back to None while no options are set, which matches the "No default" entry in
            // IDGeneration.
            get => Options?.IDGeneration ?? MappingIDGeneration.None;
            set
            {
                this.Options.IDGeneration = value;
                this.RaisePropertyChanged();
            }
        }

        public MappingDisplayOrder SelectedDisplayOrder
        {
            get => Options?.DisplayOrder ?? MappingDisplayOrder.FileOrder;
            set
            {
                this.Options.DisplayOrder = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Pairs each ID-generation value with the text shown for it.
        /// </summary>
        public Dictionary<MappingIDGeneration, string> IDGeneration { get; } = new Dictionary<MappingIDGeneration, string>
    {
        {MappingIDGeneration.Increasing, "Increasing"},
        {MappingIDGeneration.Decreasing, "Decreasing"},
        {MappingIDGeneration.None, "No default"}
    };

        public Dictionary<MappingDisplayOrder, string> DisplayOrder { get; } = new Dictionary<MappingDisplayOrder, string>
    {
        {MappingDisplayOrder.FileOrder, "File order"},
        {MappingDisplayOrder.SequenceOrder, "Sequence order"}
    };

        /// <summary>
        /// Holds every candidate field, whether selected or not; IsSelected marks the ones in use,
        /// and the order of this collection is the order that the move commands change.
        /// </summary>
        public ObservableCollection<JointMappingField> WeldFields { get; set; } = new ObservableCollection<JointMappingField>();

        /// <summary>
        /// Recomputed on each read, so a change reaches the view only when this name is raised, as
        /// the commands below do.
        /// </summary>
        public IList<JointMappingField> SelectedWeldFields => WeldFields?
            .Where(p => p.IsSelected)
            .ToList();

        private JointMappingField _selectedWeldField;
        public JointMappingField SelectedWeldField
        {
            get => _selectedWeldField;
            set
            {
                if (SetValue(ref _selectedWeldField, value))
                {
                    this.RaisePropertyChanged(nameof(CanAddWeldField));
                }
            }
        }

        /// <summary>
        /// False when no field is current or the current field is already selected.
        /// </summary>
        public bool CanAddWeldField => _selectedWeldField != null && !_selectedWeldField.IsSelected;

        public ObservableCollection<JointMappingField> BendFields { get; set; } = new ObservableCollection<JointMappingField>();

        public IList<JointMappingField> SelectedBendFields => BendFields?
            .Where(p => p.IsSelected)
            .ToList();

        private JointMappingField _selectedBendField;
        public JointMappingField SelectedBendField
        {
            get => _selectedBendField;
            set
            {
                if (SetValue(ref _selectedBendField, value))
                {
                    this.RaisePropertyChanged(nameof(CanAddBendField));
                }
            }
        }

        public bool CanAddBendField => _selectedBendField != null && !_selectedBendField.IsSelected;

        /// <summary>
        /// These read ViewParam directly, so they only give a value once ViewParam is set.
        /// </summary>
        public bool IsEnableWeld => ViewParam.IsEnableWeld;
        public bool IsEnableBend => ViewParam.IsEnableBend;

        #region Commands
        /// <summary>
        /// Adds a field by title, matched case-insensitively: with "Weld ID" present, "weld id"
        /// appends nothing and only marks the current field selected. A new title is appended
        /// already selected and made current. Options.CustomWeldFields is then rebuilt from the
        /// selected titles in collection order, and the change is announced on the UI thread
        /// through the dispatcher.
        /// </summary>
        [CommandHandler]
        public void AddWeldField(object parameter)
        {
            if (parameter is string toAdd && !string.IsNullOrEmpty(toAdd))
            {
                if (WeldFields.FirstOrDefault(p => p.Title.ToLowerInvariant() == toAdd.ToLowerInvariant()) == null)
                {
                    WeldFields.Add(new JointMappingField { IsSelected = true, Title = parameter as string, Index = WeldFields.Count - 1 });
                    SelectedWeldField = WeldFields.LastOrDefault();
                }
                SelectedWeldField.IsSelected = true;
                Options.CustomWeldFields = WeldFields.Where(p => p.IsSelected).Select(p => p.Title).ToArray();
                App.Current.Dispatcher.Invoke(() =>
                {
                    this.RaisePropertyChanged(nameof(WeldFields));
                    this.RaisePropertyChanged(nameof(SelectedWeldFields));
                    this.RaisePropertyChanged(nameof(SelectedWeldField));
                    this.RaisePropertyChanged(nameof(CanAddWeldField));
                });
            }
        }


        /// <summary>
        /// Removing only clears IsSelected; the field stays in WeldFields, so CanAddWeldField turns
        /// true and the field can be added again. The parameter is not used.
        /// </summary>
        [CommandHandler]
        public void RemoveWeldField(object parameter)
        {
            if (SelectedWeldField != null && SelectedWeldField.IsSelected)
            {
                SelectedWeldField.IsSelected = false;
            }
            Options.CustomWeldFields = WeldFields.Where(p => p.IsSelected).Select(p => p.Title).ToArray();
            RaisePropertyChanged(nameof(WeldFields), nameof(SelectedWeldFields), nameof(SelectedWeldField), nameof(CanAddWeldField));
        }

        /// <summary>
        /// Same steps as AddWeldField, applied to BendFields and CustomBendFields.
        /// </summary>
        [CommandHandler]
        public void AddBendField(object parameter)
        {
            if (parameter is string toAdd && !string.IsNullOrEmpty(toAdd))
            {
                if (BendFields.FirstOrDefault(p => p.Title.ToLowerInvariant() == toAdd.ToLowerInvariant()) == null)
                {
                    BendFields.Add(new JointMappingField { IsSelected = true, Title = parameter as string, Index = BendFields.Count - 1 });
                    SelectedBendField = BendFields.LastOrDefault();
                }
                SelectedBendField.IsSelected = true;
                Options.CustomBendFields = BendFields.Where(p => p.IsSelected).Select(p => p.Title).ToArray();
                App.Current.Dispatcher.Invoke(() =>
                {
                    RaisePropertyChanged(nameof(BendFields), nameof(SelectedBendFields), nameof(SelectedBendField), nameof(CanAddBendField));
                });
            }
        }


        /// <summary>
        /// Same steps as RemoveWeldField, applied to BendFields and CustomBendFields.
        /// </summary>
        [CommandHandler]
        public void RemoveBendField(object parameter)
        {
            if (SelectedBendField != null && SelectedBendField.IsSelected)
            {
                SelectedBendField.IsSelected = false;
            }
            Options.CustomBendFields = BendFields.Where(p => p.IsSelected).Select(p => p.Title).ToArray();
            RaisePropertyChanged(nameof(BendFields), nameof(SelectedBendFields), nameof(SelectedBendField), nameof(CanAddBendField));
        }
        /// <summary>
        /// "back" or "forward" moves the current field; any other value leaves the order as it is
        /// but still raises the names. Errors are logged and not rethrown.
        /// </summary>
        [CommandHandler]
        public void WeldDisplayOrderCommand(object param)
        {
            try
            {
                if (WeldFields?.Count > 0 && SelectedWeldField != null)
                {
                    if ((param as string) == "back")
                    {
                        MoveWeldDisplayOrderBack();
                    }
                    else if ((param as string) == "forward")
                    {
                        MoveWeldDisplayOrderForward();
                    }

                    RaisePropertyChanged(nameof(WeldFields), nameof(SelectedWeldFields));
                }
            }
            catch (Exception e)
            {
                log.Error("Problem applying weld display order change", e);
            }
        }

        /// <summary>
        /// Moves the current field to the position of the next selected field, skipping unselected
        /// ones. Example: with [A*, B, C*] and A current, the loop passes B and finds C at 2, and
        /// Move(0, 2) gives [B, C*, A*], so A now follows C. Nothing moves when the current field
        /// is last or no later field is selected.
        /// </summary>
        private void MoveWeldDisplayOrderForward()
        {
            var currentIndex = WeldFields.IndexOf(SelectedWeldField);
            if (currentIndex < WeldFields.Count - 1)
            {
                for (int i = currentIndex + 1; i < WeldFields.Count; i++)
                {
                    if (WeldFields[i].IsSelected)
                    {
                        WeldFields.Move(currentIndex, i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the forward move: with [A*, B, C*] and C current, the loop finds A at 0, and
        /// Move(2, 0) gives [C*, A*, B].
        /// </summary>
        private void MoveWeldDisplayOrderBack()
        {
            var currentIndex = WeldFields.IndexOf(SelectedWeldField);
            if (currentIndex > 0)
            {
                for (int i = currentIndex - 1; i >= 0; i--)
                {
                    if (WeldFields[i].IsSelected)
                    {
                        WeldFields.Move(currentIndex, i);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Same dispatch as WeldDisplayOrderCommand, applied to the bend fields.
        /// </summary>
        [CommandHandler]
        public void BendDisplayOrderCommand(object param)
        {
            try
            {
                if (BendFields?.Count > 0 && SelectedBendField != null)
                {
                    if ((param as string) == "back")
                    {
                        MoveBendDisplayOrderBack();
                    }
                    else if ((param as string) == "forward")
                    {
                        MoveBendDisplayOrderForward();
                    }

                    RaisePropertyChanged(nameof(BendFields), nameof(SelectedBendFields));
                }
            }
            catch (Exception e)
            {
                log.Error("Problem applying bend display order change", e);
            }
        }

        /// <summary>
        /// Same search and move as MoveWeldDisplayOrderForward, on BendFields.
        /// </summary>
        private void MoveBendDisplayOrderForward()
        {
            var currentIndex = BendFields.IndexOf(SelectedBendField);
            if (currentIndex < BendFields.Count - 1)
            {
                for (int i = currentIndex + 1; i < BendFields.Count; i++)
                {
                    if (BendFields[i].IsSelected)
                    {
                        BendFields.Move(currentIndex, i);
                        break;
                    }
                }
            }
        }

        private void MoveBendDisplayOrderBack()
        {
            var currentIndex = BendFields.IndexOf(SelectedBendField);
            if (currentIndex > 0)
            {
                for (int i = currentIndex - 1; i >= 0; i--)
                {
                    if (BendFields[i].IsSelected)
                    {
                        BendFields.Move(currentIndex, i);
                        break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Loading is started on a pool thread, but DoInit sends the actual work to the UI thread.
        /// The continuation hands the finished task to LogErrors, so a fault is logged rather than
        /// lost.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Task.Run(async () =>
            {
                await DoInit().ContinueWith(t =>
                {
                    t.LogErrors(log, nameof(JointMappingOptionsViewModel) + ".Initialize fault");
                });
            });
        }
        /// <summary>
        /// Dispatcher.Invoke blocks until the UI thread has run the loading, so the returned task
        /// is already complete. All dependent names are raised here because the SetSelected methods
        /// assign the backing fields without notification.
        /// </summary>
        private Task DoInit()
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                LoadWeldFields();
                LoadBendFields();
                RaisePropertyChanged(nameof(WeldFields), nameof(SelectedWeldFields), nameof(SelectedWeldField), nameof(CanAddWeldField));
                RaisePropertyChanged(nameof(BendFields), nameof(SelectedBendFields), nameof(SelectedBendField), nameof(CanAddBendField));
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each call creates new field objects, so the weld and bend lists never share instances.
        /// Index records the position in FeatureDefinitions before the sort by title with
        /// SortingComparer, and the counter restarts at 0 on each call. It returns an empty array
        /// when ViewParam or FeatureDefinitions is null.
        /// </summary>
        private IEnumerable<JointMappingField> GetMappingFields()
        {
            int index = 0;
            return ViewParam?.FeatureDefinitions?.Select(
                field => new JointMappingField
                {
                    Title = field.Code,
                    Index = index++
                })?.OrderBy(field => field.Title, new SortingComparer())?.ToArray() ?? Array.Empty<JointMappingField>();
        }

        /// <summary>
        /// Clearing first replaces any earlier fields, so the selection is rebuilt from Options
        /// instead of carried over.
        /// </summary>
        private void LoadWeldFields()
        {
            WeldFields.Clear();
            WeldFields.AddRange(GetMappingFields());
            SetSelectedWeldFields();
        }

        private void LoadBendFields()
        {
            BendFields.Clear();
            BendFields.AddRange(GetMappingFields());
            SetSelectedBendFields();
        }

        /// <summary>
        /// Marks the fields whose titles appear in CustomWeldFields, compared case-insensitively,
        /// so "seam" in the options selects a field titled "SEAM". Option titles with no matching
        /// field are ignored. The first selected field becomes current through the backing field,
        /// bypassing the setter's notification. With no custom fields set, nothing is marked and
        /// the current field is left as it was.
        /// </summary>
        private void SetSelectedWeldFields()
        {
            if (WeldFields.Any())
            {
                if (Options.CustomWeldFields?.Any() == true)
                {
                    foreach (var weldField in WeldFields.Where(weldField => Options.CustomWeldFields.Any(weld => weldField.Title.ToUpperInvariant() == weld.ToUpperInvariant())))
                    {
                        weldField.IsSelected = true;
                    }
                    _selectedWeldField = WeldFields.FirstOrDefault(ff => ff.IsSelected);
                }
            }
        }

        /// <summary>
        /// Same matching as SetSelectedWeldFields, using BendFields and CustomBendFields.
        /// </summary>
        private void SetSelectedBendFields()
        {
            if (BendFields.Any())
            {
                if (Options.CustomBendFields?.Any() == true)
                {
                    foreach (var bendField in BendFields.Where(ff => Options.CustomBendFields
                    .Any(f => ff.Title.ToUpperInvariant() == f.ToUpperInvariant())))
                    {
                        bendField.IsSelected = true;
                    }
                    _selectedBendField = BendFields.FirstOrDefault(ff => ff.IsSelected);
                }
            }
        }
    }

}
