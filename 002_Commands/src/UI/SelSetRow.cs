/*
 * A single row editor for named selection sets: an add button, play and delete buttons, an object
 * count and a name box bound to a NamedSelectionSetItem data context. Every action works on the
 * item at NamedSelectionSets.Grid.SelectedRow in the shared
 * NamedSelectionSets.SelectionSetCollection, not on this row's own data context. Add records the
 * document's current selection into that item, turning a disabled item into a new set first. Play
 * clears the selection and reselects the recorded objects, grips and sub-object components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Commands.Commands;

namespace Commands.UI
{
    class SelSetRow : TableLayout
    {
        public SelSetRow()
        {
            // Has no Enabled binding, so add stays clickable even on a disabled item; that is how
            // a new set is started.
            var plusButton = new Button { Text = "+", Width = 24 };
            plusButton.Click += (sender, args) => { AddSelectionSet(); };

            var playButton = new Button { Text = ">", Width = 24 };
            // Play, delete and rename follow the item's Enabled flag, so they stay inactive on
            // an item whose Enabled is false until a set is created there.
            playButton.BindDataContext(c => c.Enabled, (NamedSelectionSetItem m) => m.Enabled, DualBindingMode.OneWay);
            playButton.Click += (sender, args) => { PlaySelectionSet(); };

            var deleteButton = new Button { Text = "X", Width = 24 };
            deleteButton.BindDataContext(c => c.Enabled, (NamedSelectionSetItem m) => m.Enabled, DualBindingMode.OneWay);
            deleteButton.Click += (sender, args) => { DeleteSelectionSet(); };

            var count = new Label { VerticalAlignment = VerticalAlignment.Center };
            // Shows ObjectCount, which counts objects, grips and sub-object components together.
            count.BindDataContext(c => c.Text, (NamedSelectionSetItem m) => m.ObjectCount.ToString(), DualBindingMode.OneWay);

            var name = new TextBox();
            // One-way binding: typing in the box does not write back to the item's Name.
            name.BindDataContext(c => c.Text, (NamedSelectionSetItem m) => m.Name, DualBindingMode.OneWay);
            name.BindDataContext(c => c.Enabled, (NamedSelectionSetItem m) => m.Enabled, DualBindingMode.OneWay);

            Spacing = new Size(4, 6);
            Rows.Add(new TableRow(
              new TableCell(plusButton),
              new TableCell(playButton),
              new TableCell(deleteButton),
              new TableCell(count),
              new TableCell(name, true)));
        }

        void AddSelectionSet()
        {
            var row = GetSelectionSetItem();
            if (row == null)
                return;

            // A disabled item is not filled in; CreateControlRow inserts a new enabled item and
            // selects it, so RecordSelections writes into the new set.
            if (!row.Enabled)
            {
                CreateControlRow();
            }

            RecordSelections();

            NamedSelectionSets.SelectionSetCollection.Refresh();
            // Reassigns the collection as the grid's DataStore after Refresh so the grid picks up
            // the changed items.
            NamedSelectionSets.Grid.DataStore = NamedSelectionSets.SelectionSetCollection;
        }

        void RecordSelections()
        {
            // Includes lights and grips, so selected grips arrive here as separate grip objects.
            var objects = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(true, true).ToList();
            // With no top-level selection, the item's objects, grips and count keep their earlier
            // values; sub-objects are still checked below.
            if (objects.Any())
            {
                // Save geometry and grips first
                var gripSet = new List<KeyValuePair<Guid, int>>();
                var objectSet = new List<RhinoObject>();

                foreach (var obj in objects)
                {
                    if (obj.ObjectType == ObjectType.Grip)
                    {
                        var grip = obj as GripObject;
                        if (grip != null)
                        {
                            // A grip is stored as its owner's id plus its index, because Play
                            // finds grips again by that pair.
                            gripSet.Add(new KeyValuePair<Guid, int>(grip.OwnerId, grip.Index));
                        }
                    }
                    else
                    {
                        objectSet.Add(obj);
                    }
                }

                NamedSelectionSets.SelectionSetCollection[NamedSelectionSets.Grid.SelectedRow].GripSet = gripSet;
                NamedSelectionSets.SelectionSetCollection[NamedSelectionSets.Grid.SelectedRow].Objects = objectSet;
                // Example: 3 objects and 2 grips give 5; one object with 4 selected faces then
                // adds 4 below, for 9.
                NamedSelectionSets.SelectionSetCollection[NamedSelectionSets.Grid.SelectedRow].ObjectCount = objectSet.Count + gripSet.Count;
            }

            var subObjects = GetDocumentSubObjectSelections();
            if (subObjects.Count > 0)
            {
                NamedSelectionSets.SelectionSetCollection[NamedSelectionSets.Grid.SelectedRow].SubObjectComponentIndexArray = subObjects;
                int subObjectsCount = 0;
                foreach (var kvp in subObjects)
                {
                    subObjectsCount += kvp.Value.Length;
                }

                NamedSelectionSets.SelectionSetCollection[NamedSelectionSets.Grid.SelectedRow].ObjectCount += subObjectsCount;

            }
        }

        /// <summary>
        /// Play the selection set
        /// 1. Restore selected objects via object uuid
        /// 2. Restore grip selection via object uuid and index pair
        /// 3. Restore geometry sub-seclections
        /// </summary>
        void PlaySelectionSet()
        {
            var row = GetSelectionSetItem();
            if (row == null)
                return;

            // Clears everything first so that only the set's contents end up selected.
            RhinoDoc.ActiveDoc.Objects.UnselectAll();

            // 1. 
            if (row.Objects != null)
            {
                foreach (var item in row.Objects)
                {
                    RhinoDoc.ActiveDoc.Objects.Select(item.Id, true);
                }
            }

            // 2.
            if (row.GripSet != null)
            {
                foreach (var pair in row.GripSet)
                {
                    var obj = RhinoDoc.ActiveDoc.Objects.Find(pair.Key);
                    if (obj != null)
                    {
                        // Grips must be on for the owner's grip objects to be found. Every grip in
                        // the document is then scanned for each stored pair.
                        obj.GripsOn = true;
                        var grips = RhinoDoc.ActiveDoc.Objects.FindByObjectType(ObjectType.Grip);

                        foreach (var rhObj in grips)
                        {
                            var gripObj = rhObj as GripObject;
                            if (gripObj != null)
                            {
                                if (gripObj.OwnerId == pair.Key && pair.Value == gripObj.Index)
                                {
                                    gripObj.Select(true);
                                }
                            }
                        }
                    }
                }
            }

            // 3. 
            if (row.SubObjectComponentIndexArray != null)
            {
                foreach (var pair in row.SubObjectComponentIndexArray)
                {
                    var obj = RhinoDoc.ActiveDoc.Objects.Find(pair.Key);
                    if (obj != null)
                    {
                        // GripSet is assigned, even as an empty list, whenever recording saw a
                        // top-level selection. Grips are therefore turned off only for sets
                        // recorded without one.
                        if (row.GripSet == null)
                        {
                            obj.GripsOn = false;
                        }
                        foreach (var val in pair.Value)
                        {
                            // Selects and highlights each stored component of the object.
                            obj.SelectSubObject(val, true, true, false);
                        }
                    }
                }
            }

            // Redraws so the restored selection appears in the views.
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Remove the currently selected set from the list
        /// </summary>
        void DeleteSelectionSet()
        {
            // Does nothing when no grid row is selected.
            if (NamedSelectionSets.Grid.SelectedRow < 0)
                return;
            NamedSelectionSets.SelectionSetCollection.RemoveAt(NamedSelectionSets.Grid.SelectedRow);
        }

        /// <summary>
        /// Returns the selection set item for the selected row
        /// </summary>
        NamedSelectionSetItem GetSelectionSetItem()
        {
            if (NamedSelectionSets.Grid.SelectedRow < 0)
                return null;
            var row = NamedSelectionSets.SelectionSetCollection[NamedSelectionSets.Grid.SelectedRow];
            return row;
        }

        /// <summary>
        /// Add a new control row to SelectionSetCollection
        /// </summary>
        void CreateControlRow()
        {
            // Inserts before the last entry, so that last entry stays at the end. The Index and
            // Name values are computed before the insert. Example: with only the placeholder
            // (Count 1), the new item goes to position 0 with Index 2 and Name "SelSet1".
            NamedSelectionSets.SelectionSetCollection.Insert(NamedSelectionSets.SelectionSetCollection.Count - 1, new NamedSelectionSetItem
            {
                Enabled = true,
                Index = NamedSelectionSets.SelectionSetCollection.Count + 1,
                Name = string.Format("SelSet{0}", NamedSelectionSets.SelectionSetCollection.Count)
            });

            // After the insert, Count - 2 is the new item's position, so the following recording
            // goes into it.
            NamedSelectionSets.Grid.SelectRow(NamedSelectionSets.SelectionSetCollection.Count - 2);
        }

        /// <summary>
        /// Return any selected sub-objects from selected geometry.
        /// </summary>
        List<KeyValuePair<Guid, ComponentIndex[]>> GetDocumentSubObjectSelections()
        {
            var list = new List<KeyValuePair<Guid, ComponentIndex[]>>();

            // Scans every document object, keeping only those with at least one selected
            // sub-object, each paired with its object id.
            foreach (var obj in RhinoDoc.ActiveDoc.Objects)
            {
                var subSelected = obj.GetSelectedSubObjects();
                if (subSelected != null && subSelected.Any())
                {
                    list.Add(new KeyValuePair<Guid, ComponentIndex[]>(obj.Id, subSelected));
                }
            }

            return list;
        }
    }
}
