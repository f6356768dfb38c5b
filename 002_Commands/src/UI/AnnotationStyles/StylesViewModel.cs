/*
 * Keeps a list of view models for one Rhino document's annotation (dimension) styles, for a styles
 * panel and for command-line prompts. The document is held by runtime serial number and looked up
 * again through Document each time it is needed, so a closed document gives null. Initialize
 * builds AnnotationStyles from the style table and reuses view models by Id. Table events update
 * the list directly while the owner is active; otherwise they set a dirty flag, and OnActivate
 * rebuilds from it. When UpdateOnSelectionChange is false, new, edited and deleted styles stay in
 * view models until OnApply writes them; when it is true, most changes go to the document at once.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.FileIO;
using Rhino.DocObjects.Tables;
using Rhino.UI;
using Rhino.UI.ViewModels;
using Rhino.Runtime;

#endregion

namespace Commands.UI.AnnotationStyles
{
	/// <summary>
	/// View model for annotation styles
	/// </summary>
	class StylesViewModel : BaseViewModel
	{
		/// <summary>
		/// Sent by CallUpdateStyle after a style's table entry has been written.
		/// </summary>
		public class StyleModifiedEventArgs : EventArgs
		{
			public StyleModifiedEventArgs(StylesViewModel styles, StyleViewModel style)
			{
				Styles = styles;
				Style = style;
			}
			public StylesViewModel Styles { get; }
			public StyleViewModel Style { get; }
		}
		public class SelectionChangedArgs : EventArgs
		{
			/// <summary>
			/// Styles is private, so handlers can only read the selection as it was before the
			/// change.
			/// </summary>
			public SelectionChangedArgs(StylesViewModel styles, List<StyleViewModel> previous)
			{
				Styles = styles;
				PreviousSelection = previous;
			}

			StylesViewModel Styles { get; }
			public List<StyleViewModel> PreviousSelection { get; }
		}
		/// <summary>
		/// The SelectedObjects setter replaces its contents, and the Enable properties are computed
		/// from its count.
		/// </summary>
		readonly ObservableCollection<StyleViewModel> m_selected_items = new ObservableCollection<StyleViewModel>();
		public ObservableCollection<StyleViewModel> SelectedItems => m_selected_items;

		/// <summary>
		/// Built once on first use and given to every style view model as ArrowBlockList; it is not
		/// rebuilt afterwards.
		/// </summary>
		Collection<InsertInstanceOptions> m_instance_definitions;
		/// <summary>
		/// m_active is set by OnActivate; m_dirty records table events that arrived while inactive.
		/// The constructor's Initialize call clears the initial true.
		/// </summary>
		bool m_active;
		bool m_dirty = true;
		readonly uint m_doc_sn;
		StyleViewModel m_current;

		public StylesViewModel(uint docSerialNumber)
		{
			m_doc_sn = docSerialNumber;
			AnnotationStyles = new ObservableCollection<StyleViewModel>();
			FilteredAnnotaionStyles = new FilterCollection<StyleViewModel>(AnnotationStyles)
			{
				Filter = (item) =>
					{
						// A view model with no style gives null, which coalesces to true, so it is
						// hidden along with reference styles.
						var style = item.DimensionStyleGet;
						return !(style?.IsReference ?? true);
					}
			};
			// If no document matches the serial number, the list stays empty until a later
			// rebuild.
			Initialize();
		}

		public Result GetStyle(RhinoDoc doc, RunMode mode)
		{
			if (doc.RuntimeSerialNumber != m_doc_sn)
			{
				return Result.Failure;
			}
			var go = new GetOption();
			go.AcceptNothing(true);
			// Each style name becomes a clickable option. The dictionary is keyed by the index
			// AddOption returns, so the chosen option's Index leads back to its view model.
			var current_styles = AnnotationStyles.ToDictionary(s => go.AddOption(RhinoGet.StringToCommandOptionName(s.Name)));
			List<LocalizeStringPair> list = new List<LocalizeStringPair>();
			int current = 0;
			var current_style_id = doc.DimStyles.Current.Id;
			// Stays -1 when the document's current style is not in the list.
			int idx_current = -1;
			foreach (var style in AnnotationStyles)
			{
				list.Add(new LocalizeStringPair(style.Name, style.Name));
				if (current_style_id == style.DimensionStyleGet.Id)
				{
					idx_current = current;
				}
				current++;
			}
			go.AddOptionList(new LocalizeStringPair("CurrentStyle", Localization.LocalizeString("CurrentStyle", 1761)), list, idx_current);
			go.SetCommandPromptDefault(doc.DimStyles.Current?.Name ?? "");
			go.SetCommandPrompt(Localization.LocalizeString("Current style ", 1261));
			Result rc = Result.Success;

			go.Get();
			StyleViewModel result_style = null;
			switch (go.Result())
			{
				case GetResult.Nothing:
					return Result.Success;
				case GetResult.Option:
					if (go.Option() != null)
					{
						// An index that is not in the dictionary leaves result_style null, so no
						// style change is made.
						current_styles.TryGetValue(go.Option().Index, out result_style);
					}
					break;
			}
			// Cancel and the other results not handled in the switch come back through
			// CommandResult and end the method here.
			rc = go.CommandResult();
			if (rc != Result.Success)
			{
				return rc;
			}

			// An already current style is skipped, so no SetCurrent call is made for it. A new
			// style not yet applied to the document cannot be made current.
			if (null != result_style && !result_style.IsCurrentStyle)
			{
				var style = doc.DimStyles.FindId(result_style.Id);
				if (null == style || !doc.DimStyles.SetCurrent(style.Index, false))
				{
					rc = Result.Failure;
				}
			}
			return rc;
		}

		public override Result RunScript(RhinoDoc doc, RunMode mode)
		{
			if (doc.RuntimeSerialNumber != m_doc_sn)
			{
				return Result.Failure;
			}
			string current_style_name = doc.DimStyles.Current.Name;
			bool model_space_enabled = doc.ModelSpaceAnnotationScalingEnabled;
			bool paperspace_enabled = doc.LayoutSpaceAnnotationScalingEnabled;
			var model_space_scaling = new OptionToggle(model_space_enabled, new LocalizeStringPair("Disabled", Localization.LocalizeString("Disabled", 1762)), new LocalizeStringPair("Enabled", Localization.LocalizeString("Enabled", 1763)));
			var paperspace_scaling = new OptionToggle(paperspace_enabled, new LocalizeStringPair("Disabled", Localization.LocalizeString("Disabled", 1764)), new LocalizeStringPair("Enabled", Localization.LocalizeString("Enabled", 1765)));
			// A new GetOption is built on each pass so the CurrentStyle option shows the name
			// refreshed after GetStyle.
			while (true)
			{
				var go = new GetOption();
				go.AcceptNothing(true);
				go.SetCommandPrompt(Localization.LocalizeString("Annotation options", 1766));
				int idxStyles = go.AddOption(Localization.LocalizeString("CurrentStyle", 1767), current_style_name);
				int idxModelSpaceScaling = go.AddOptionToggle(new LocalizeStringPair("ModelSpaceScaling", Localization.LocalizeString("ModelSpaceScaling", 1768)), ref model_space_scaling);
				int idxPaperSpaceScaling = go.AddOptionToggle(new LocalizeStringPair("LayoutSpaceScaling", Localization.LocalizeString("LayoutSpaceScaling", 1769)), ref paperspace_scaling);

				go.Get();
				var r = go.Result();
				switch (r)
				{
					case GetResult.Nothing:
						return Result.Success;
					case GetResult.Option:
						var option = go.Option();
						if (option != null)
						{
							var option_index = option.Index;
							if (option_index == idxModelSpaceScaling)
							{
								// The toggles are written to the document as soon as they are
								// clicked, not when the loop ends.
								doc.ModelSpaceAnnotationScalingEnabled = model_space_scaling.CurrentValue;
							}
							else if (option_index == idxPaperSpaceScaling)
							{
								doc.LayoutSpaceAnnotationScalingEnabled = paperspace_scaling.CurrentValue;
							}
							else if (option_index == idxStyles)
							{
								GetStyle(doc, mode);
								current_style_name = doc.DimStyles.Current.Name;
							}
						}
						continue;
				}
				// Any result other than Nothing or Option, such as Escape, leaves the loop and the
				// command reports Cancel.
				break;
			}

			return Result.Cancel;
		}

		public void CreateNewStyle()
		{
			if (null == Document)
			{
				return;
			}

			var new_style = NewStyleDialog.GetNewStyle(this, EtoParentWindow, null);
			if (null == new_style)
			{
				return;
			}
			// In immediate mode the style goes straight into the document table and no view model
			// is made here. The early return also skips SetEnableProperties.
			if (UpdateOnSelectionChange)
			{
				Document.DimStyles.Add(new_style, false);
				return;
			}
			else
			{
				// Otherwise a pending view model is added, and it is written to the table only by
				// OnApply.
				var viewmodel = AddAnnotationStyle(new_style);
				if (null != viewmodel)
				{
					NewStyleCreated?.Invoke(viewmodel, EventArgs.Empty);
				}
			}

			SetEnableProperties();
		}
		public event EventHandler<EventArgs> NewStyleCreated;

		public void SelectedItemsMatch()
		{
			if (null == Document || SelectedItems.Count < 1)
			{
				return;
			}

			// The dialog receives the selection. Its result is copied into every selected item and
			// is disposed when the using block ends.
			using (var dlg_style = NewStyleDialog.GetNewStyle(this, EtoParentWindow, SelectedItems))
			{
				// A cancelled dialog gives no style, and nothing is matched.
				if (dlg_style == null)
					return;
				foreach (var item in SelectedItems)
				{
					item.CopyFrom(dlg_style);
					ItemMatched?.Invoke(item, EventArgs.Empty);
					if (UpdateOnSelectionChange)
					{
						// In immediate mode each matched item is written to the table right away.
						item.UpdateStyleTable();
					}
				}
			}
		}

		public event EventHandler<EventArgs> ItemMatched;

		public void Import()
		{
			string filename = RhinoGet.GetFileName(GetFileNameMode.Open, string.Empty, Localization.LocalizeString("Import Annotation and Text Styles", this, 1113), WindowHandle);
			if (string.IsNullOrWhiteSpace(filename) || !File.Exists(filename))
			{
				return;
			}
			DimensionStyle[] file_styles = File3dm.ReadDimensionStyles(filename);
			if (null == file_styles)
			{
				// A null result means the file could not be read, which is reported differently
				// from a file that holds no styles.
				ErrorMessage(Localization.LocalizeString("Unable to read \"" + filename + "\".", this, 1114));
				return;
			}
			if (file_styles.Length < 1)
			{
				ErrorMessage(Localization.LocalizeString("No annotation styles found in \"" + filename + "\".", this, 1115));
				return;
			}

			// let the user choose from all the styles in the file
			List<DimensionStyle> chosen_styles;
			if (!ChooseStyles.Choose(EtoParentWindow, Localization.LocalizeString("Import Annotation Styles", this, 1116), Localization.LocalizeString("Select annotation styles to import", 1117), file_styles, out chosen_styles))
			{
				return;
			}

			if (null == chosen_styles || chosen_styles.Count < 1)
			{
				return;
			}
			Dictionary<StyleViewModel, DimensionStyle> replacements = new Dictionary<StyleViewModel, DimensionStyle>();
			List<DimensionStyle> new_styles = new List<DimensionStyle>();
			YesNoResult choice = YesNoResult.Cancel;
			foreach (var style in chosen_styles)
			{
				// Names are compared ordinally, so case differs counts as a different style. A
				// blank name is always treated as new.
				StyleViewModel existing = string.IsNullOrWhiteSpace(style.Name)
					? null
					: AnnotationStyles.FirstOrDefault(item => style.Name.Equals(item.Name, StringComparison.Ordinal));
				if (null == existing)
				{
					new_styles.Add(style);
					continue;
				}
				// the annotation style being imported has the same name as an existing style, ask what to do
				if (choice != YesNoResult.YesToAll && choice != YesNoResult.NoToAll)
				{
					choice = YesNoDialog.Show(EtoParentWindow, Localization.LocalizeString("The annotation style \"" + style.Name + "\" already exists.\nDo you want to replace it", this, 1132), Localization.LocalizeString("Import annotation styles", this, 1133), true, true);
				}
				switch (choice)
				{
					case YesNoResult.No:
					case YesNoResult.NoToAll:
						continue;
					// Cancel returns before any replacement or addition is applied, because both
					// happen after the loop. For example, Yes for the first clash and Cancel for
					// the second discards both.
					case YesNoResult.Cancel:
						return;
				}
				// Only Yes and YesToAll reach this point.
				replacements.Add(existing, style);
			}
			foreach (var kv in replacements)
			{
				var current_style = kv.Key.DimensionStyleSet;
				// The existing view model keeps its identity and Id, and only its style values are
				// overwritten.
				current_style?.CopyFrom(kv.Value);
			}

			foreach (var new_style in new_styles)
			{
				var viewmodel = AddAnnotationStyle(new_style);
				if (null != viewmodel)
				{
					NewStyleCreated?.Invoke(viewmodel, EventArgs.Empty);
				}
			}
			SetEnableProperties();
		}

		public void EditSelectedStyle()
		{
			if (SelectedItems.Count == 1)
			{
				// EditPage is raised only when exactly one style is selected.
				EditPage?.Invoke(SelectedItems.First(), EventArgs.Empty);
			}
		}
		public event EventHandler EditPage;

		public void DeleteSelectedItems()
		{
			if (null == Document)
			{
				return;
			}
			// nothing selected to be deleted or no styles
			if (SelectedItems.Count < 1 || AnnotationStyles.Count < 1)
			{
				return;
			}
			// With a single style there is nothing to fall back on, so deletion is refused.
			if (AnnotationStyles.Count < 2)
			{
				ErrorMessage(Localization.LocalizeString("You can not delete the only annotation style", this, 1100), Localization.LocalizeString("Delete Error", 1101));
				return;
			}
			var referenced_styles = new List<StyleViewModel>();
			var styles_to_delete = new List<StyleViewModel>();
			var already_deleted_styles = new List<StyleViewModel>();
			foreach (var item in SelectedItems)
			{
				int index = AnnotationStyles.IndexOf(item);
				var style = Document.DimStyles.FindId(item.Id);
				// Items that are already missing from the list or the document are removed without
				// asking.
				if (index < 0 || style == null)
				{
					already_deleted_styles.Add(item);
				}
				else if (DimensionsHaveThisStyle(style))
				{
					referenced_styles.Add(item);
				}
				else
				{
					styles_to_delete.Add(item);
				}
			}

			// The position of the current style is taken before any removal, so FixCurrentIndex
			// can choose the style that moves into that slot.
			var current = Current == null ? -1 : AnnotationStyles.IndexOf(Current);
			var styles_deleted = new List<StyleViewModel>();
			foreach (var deleted in already_deleted_styles)
			{
				deleted.IsCurrentStyle = false;
				AnnotationStyles.Remove(deleted);
				styles_deleted.Add(deleted);
			}
			if (referenced_styles.Count > 0 || styles_to_delete.Count>0)
			{
				if (ConfirmDeleteDialog.Show(EtoParentWindow, referenced_styles, styles_to_delete, out var confirmed_deletes))
				{
					foreach (var d in confirmed_deletes)
					{
						d.IsCurrentStyle = false;
						AnnotationStyles.Remove(d);
						// m_delete_styles gathers deletions for OnApply. It is not cleared here,
						// so it grows across calls.
						m_delete_styles.Add(d);
						styles_deleted.Add(d);
					}
				}
			}

			if (styles_deleted.Count < 1)
			{
				return;
			}
			FixCurrentIndex(current);
			StylesViewModelDeleted?.Invoke(styles_deleted, EventArgs.Empty);
			SetEnableProperties();
			if (UpdateOnSelectionChange)
			{
				var doc = Document;
				foreach (var delete_style in m_delete_styles)
				{
					var possibly_deleted = delete_style?.DimensionStyleGet;
					// Entries with no style, or with a negative index, are skipped.
					if (null != possibly_deleted && possibly_deleted.Index >= 0)
					{
						doc.DimStyles.Delete(possibly_deleted.Index, false);
					}
				}
			}
		}
		public event EventHandler<EventArgs> StylesViewModelDeleted;

		/// <summary>
		/// Keeps Current if it is still listed; otherwise it takes the style now at the old
		/// position, clamped to the list. Example: the current style was at 3 and 3 styles remain,
		/// so index 3 is out of range and the last (index 2) is taken; -1 takes the first.
		/// </summary>
		void FixCurrentIndex(int current)
		{
			if (Current != null && AnnotationStyles.Contains(Current))
			{
				return;
			}
			if (current < 0)
			{
				Current = AnnotationStyles.First();
			}
			else if (current < AnnotationStyles.Count)
			{
				Current = AnnotationStyles[current];
			}
			else
			{
				Current = AnnotationStyles.Last();
			}
			if (Current != null)
			{
				Current.IsCurrentStyle = true;
			}
		}

		bool DimensionsHaveThisStyle(DimensionStyle style)
		{
			if (null == style)
			{
				return false;
			}
			// Scans every annotation object in the document, so its cost grows with the number of
			// annotations.
			var dimension_objects = Document.Objects.GetObjectList(ObjectType.Annotation);
			return null != dimension_objects && dimension_objects.Any(obj => (AnnotationStyleFromObject(obj)?.Id ?? Guid.Empty) == style.Id);
		}

		DimensionStyle AnnotationStyleFromObject(RhinoObject obj)
		{
			// Reads a property named AnnotationStyle through reflection, including a non-public
			// getter. Objects without such a property give null.
			var property_info = obj?.GetType().GetProperty("AnnotationStyle");
			var method = property_info?.GetGetMethod(true);
			var style = method?.Invoke(obj, null) as DimensionStyle;
			return style;
		}

		Collection<InsertInstanceOptions> InstanceDefinitionCollection
		{
			get
			{
				var doc = Document;
				if (null == doc)
				{
					return null;
				}
				// Returns null without a document. Otherwise the value is built from
				// InsertInstanceOptions.FromDocument once and then cached.
				return m_instance_definitions ?? (m_instance_definitions = new Collection<InsertInstanceOptions>(InsertInstanceOptions.FromDocument(doc)));
			}
		}

		void Initialize()
		{
			// Cleared first, so an early return for a missing document still counts as refreshed.
			m_dirty = false;
			var doc = Document;
			if (null == doc)
			{
				return;
			}
			var arrows = InstanceDefinitionCollection;
			var current_id = doc.DimStyles.CurrentId;
			// Child styles and deleted styles are left out. Existing view models are reused by Id,
			// so selection and edit state survive a rebuild; those of styles deleted meanwhile are
			// dropped, and new styles not yet applied stay.
			var ordered_styles = doc.DimStyles
				.Where(item => !item.IsChild && !item.IsDeleted)
				.OrderBy(item => item.Name);
			// ToList takes a snapshot first, because removing from AnnotationStyles while
			// enumerating it would throw.
			foreach (var stale in AnnotationStyles.Where(vm => !vm.IsNewStyle && ordered_styles.All(item => item.Id != vm.Id)).ToList())
				AnnotationStyles.Remove(stale);
			foreach( var style in ordered_styles)
			{
				var style_vm = FindOrAddAnnotationStyle(style);
				style_vm.ArrowBlockList = arrows;
				// Every listed style's flag is set, so only the document's current style ends up
				// marked.
				style_vm.IsCurrentStyle = current_id == style.Id;
				if(style_vm.IsCurrentStyle)
					m_current = style_vm;
			}
			RaisePropertyChanged(nameof(Current));
			// Selects the current style only when nothing is selected, so an existing selection
			// survives a rebuild.
			if (m_current != null && SelectedObjects.Count() < 1)
			{
				SelectedObjects = new[] { m_current };
			}
			RaisePropertyChanged(nameof(SelectedObjects));
			SetEnableProperties();
		}

		StyleViewModel AddAnnotationStyle(DimensionStyle style)
		{
			if (null == style)
			{
				throw new ArgumentNullException(nameof(style));
			}
			var vm = new StyleViewModel(Document, style);
			AnnotationStyles.Add(vm);

			// Renames are forwarded with the view model as sender. A change of current flag to
			// true makes that style Current.
			vm.NameChanged += (sender, args) =>
				{
					if (sender is StyleViewModel vmnow)
					{
						NameChanged?.Invoke(vmnow, args);
					}
				};

			vm.IsCurrentStyleChanged += (sender, args) =>
			{
				var style_sender = sender as StyleViewModel;
				if (null != style_sender && style_sender.IsCurrentStyle)
				{
					Current = style_sender;
				}
			};
			return vm;
		}
		public event EventHandler<EventArgs> NameChanged;

		StyleViewModel FindOrAddAnnotationStyle(DimensionStyle style)
		{
			if (null == style)
			{
				throw new ArgumentNullException(nameof(style));
			}

			// Looking up by Id first keeps table events and rebuilds from adding a second view
			// model for the same style.
			var item = FromAnnotationStyle(style) ?? AddAnnotationStyle(style);
			return item;
		}

		StyleViewModel FromAnnotationStyle(DimensionStyle style)
		{
			if (null != style)
			{
				return AnnotationStyles.FirstOrDefault(item => style.Id == item.Id);
			}
			return null;
		}

		readonly List<StyleViewModel> m_delete_styles = new List<StyleViewModel>();
		// called by owner when activated/deactived
		public void OnActivate(bool active)
		{
			m_active = active;
			// Deactivating, or activating with no pending table events, does not rebuild.
			if (!active || !m_dirty)
			{
				return;
			}
			Initialize();
		}

		/// <summary>
		/// Order: queued deletions, then updates to existing styles, then new styles, then views
		/// are redrawn once if any update wrote to the table, and finally the document's current
		/// style is set from Current.
		/// </summary>
		public void OnApply()
		{
			foreach (var item in m_delete_styles)
			{
				item.DeleteStyleFromDocument();
			}
			var def_styles_to_add = new List<StyleViewModel>();
			bool update_views = false;
			foreach (var style in AnnotationStyles)
			{
				if (style.IsNewStyle)
				{
					def_styles_to_add.Add(style);
				}
				else
				{
					if (CallUpdateStyle(style))
						update_views = true;
				}
			}

			foreach (var item in def_styles_to_add)
			{
				if (CallUpdateStyle(item))
					update_views = true;
			}
			if (update_views)
				Document?.Views?.Redraw();

			if (Current?.DimensionStyleGet != null)
			{
				Document?.DimStyles.SetCurrent(Current.DimensionStyleGet.Index,false);
			}
		}

		bool CallUpdateStyle(StyleViewModel style)
		{
			// Only a true result from UpdateStyleTable counts as a change; false or a null style
			// raises nothing.
			if (style?.UpdateStyleTable() != true)
			{
				return false;
			}

			StyleModified?.Invoke(this, new StyleModifiedEventArgs(this, style));
			return true;
		}

		public event EventHandler<StyleModifiedEventArgs> StyleModified;

		public void OnDimensionStyleTableEvent(object sender, DimStyleTableEventArgs dimStyleTableEventArgs)
		{
			// Events for other documents are ignored.
			if (dimStyleTableEventArgs.Document?.RuntimeSerialNumber != m_doc_sn)
			{
				return;
			}
			switch (dimStyleTableEventArgs.EventType)
			{
				case DimStyleTableEventType.Deleted:
					if (m_active)
					{
						StyleDeleted(dimStyleTableEventArgs.NewState);
					}
					else
					{
						m_dirty = true;
					}
					break;
				case DimStyleTableEventType.Added:
					if (m_active)
					{
						FindOrAddAnnotationStyle(dimStyleTableEventArgs.NewState);
					}
					else
					{
						m_dirty = true;
					}
					break;
				case DimStyleTableEventType.Sorted:
// ReSharper disable once RedundantCaseLabel
				case DimStyleTableEventType.Undeleted:
					break;
				case DimStyleTableEventType.Current:
					if (m_active)
					{
						MakeCurrent(dimStyleTableEventArgs.NewState);
					}
					else
					{
						m_dirty = true;
					}
					break;
				case DimStyleTableEventType.Modified:
					if (m_active)
					{
						// Modified events are passed only to the current style's view model.
						Current?.OnDimensionStyleTableEvent(sender, dimStyleTableEventArgs); ;
					}
					else
					{
						m_dirty = true;
					}
					break;
				default:
					// Event types not listed here throw.
					throw new ArgumentOutOfRangeException();
			}
		}

		void StyleDeleted(DimensionStyle style)
		{
			var vm = FromAnnotationStyle(style);
			if (vm != null)
				AnnotationStyles.Remove(vm);
		}

		void MakeCurrent(DimensionStyle style)
		{
			if (null == style)
			{
				Current = null;
				return;
			}
			// A style that is not yet listed is added before it becomes Current.
			Current = FindOrAddAnnotationStyle(style);
		}

		public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);

		public ObservableCollection<StyleViewModel> AnnotationStyles { get; }
		public FilterCollection<StyleViewModel> FilteredAnnotaionStyles { get; }

		public bool EnableEdit => SelectedItems.Count == 1;
		/// <summary>
		/// Keeps at least one style. Example: with 3 styles, selecting 2 allows deletion and
		/// selecting 3 does not.
		/// </summary>
		public bool EnableDelete => (SelectedItems.Count > 0 && SelectedItems.Count < AnnotationStyles.Count);
		public bool ModelSpaceAnnotationScalingEnabled
		{
			get { return Document.ModelSpaceAnnotationScalingEnabled; }
			set
			{
				// Writes to the document at once and redraws so views show the new scaling.
				Document.ModelSpaceAnnotationScalingEnabled = value;
				RaisePropertyChanged(nameof(ModelSpaceAnnotationScalingEnabled));
				Document.Views.Redraw();
			}
		}
		public bool LayoutSpaceAnnotationScalingEnabled
		{
			get { return Document.LayoutSpaceAnnotationScalingEnabled; }
			set
			{
				Document.LayoutSpaceAnnotationScalingEnabled = value;
				RaisePropertyChanged(nameof(LayoutSpaceAnnotationScalingEnabled));
				Document.Views.Redraw();
			}
		}
		public bool EnableMatch => SelectedItems.Count > 0;
		void SetEnableProperties()
		{
			RaisePropertyChanged(nameof(EnableEdit));
			RaisePropertyChanged(nameof(EnableDelete));
			RaisePropertyChanged(nameof(EnableMatch));
		}

		/// <summary>
		/// Ordinal, case-sensitive match; blank names always return false.
		/// </summary>
		public bool ContainsStyleNamed(string name) => !string.IsNullOrWhiteSpace(name) && AnnotationStyles.Any(style => name.Equals(style.Name, StringComparison.Ordinal));

		public IEnumerable<object> SelectedObjects
		{
			get { return SelectedItems; }
			set
			{
				// Copied before clearing, because handlers receive the old selection. Items that
				// are not StyleViewModel are dropped.
				List<StyleViewModel> previous_selection = new List<StyleViewModel>(SelectedItems.ToArray());
				SelectedItems.Clear();
				if (value != null)
				{
					foreach (var item in value.OfType<StyleViewModel>())
					{
						SelectedItems.Add(item);
					}
				}
				SetEnableProperties();
				RaisePropertyChanged(nameof(SelectedObjects));
				SelectionChanged?.Invoke(this, new SelectionChangedArgs(this, previous_selection));
			}
		}
		public event EventHandler<EventArgs> SelectionChanged;

		public StyleViewModel Current
		{
			get { return m_current; }
			set
			{
				// Null and the same value are both ignored, so Current cannot be cleared through
				// this setter.
				if (null == value || m_current == value)
					return;
				var prev = m_current;
				// m_current is set before the flags change. If setting a flag raises
				// IsCurrentStyleChanged, the handler from AddAnnotationStyle assigns the same
				// value and returns at the first check.
				m_current = value;
				//Update properties
				if (null != prev)
				{
					prev.IsCurrentStyle = false;
				}

				if (null != m_current && !m_current.IsCurrentStyle)
				{
					m_current.IsCurrentStyle = true;
				}

				RaisePropertyChanged(nameof(Current));
				CurrentChanged?.Invoke(this, EventArgs.Empty);
				SetEnableProperties();
				if (!UpdateOnSelectionChange || null == Document)
				{
					return;
				}
				var current_style = m_current?.DimensionStyleGet;
				// Skips the table call when the document already has this style as current.
				if (null == current_style || current_style.Index == Document.DimStyles.CurrentIndex)
				{
					return;
				}
				Document.DimStyles.SetCurrent(current_style.Index, false);
				Document.Modified = true;
			}
		}
		public event EventHandler CurrentChanged;

		/// <summary>
		/// True only on macOS. It switches to writing changes to the document at once instead of
		/// waiting for OnApply.
		/// </summary>
		public static bool UpdateOnSelectionChange => HostUtils.RunningOnOSX;
	}
}
