#pragma warning disable 0649

namespace BlockEdit
{
  using System;
  using System.Runtime.InteropServices;

  using Rhino.DocObjects;
  using Rhino.DocObjects.Custom;
  using Rhino.FileIO;
  using Rhino.UI;

  [ClassId("30F4D832-4790-410b-8709-BE358517E2AE")]
  [Guid("B7347A9D-D6FB-4383-82D8-0149A73922BF")]
  public class BlockEditUserData : UserData
  {
    /// <summary>
    /// Attach sets this user string and Delete clears it, so it mirrors whether the user data is
    /// present.
    /// </summary>
    static string UserStringKey => "$temp_object$";

    public BlockEditUserData()
    {
      // New data counts as a session duplicate by default. The copy constructor overwrites this
      // from its source.
      TempObject = true;
    }

    public BlockEditUserData(BlockEditUserData source)
    {
      From(source);
    }

    /// <summary>
    /// Returns true if this object is a project object. Project objects are flattened instances with
    /// a block definition back pointer. They are used when exporting an in-place edit collection.
    /// If not, then this object is a duplicate included in a collection or block editor session.
    /// Duplicate objects are transient and are deleted when the session is destroyed.
    /// </summary>
    public bool SelectedIRef { get; set; }

    /// <summary>
    /// Returns true if this object was a duplicate created during an in-place edit. These
    /// objects are transient and are deleted at the end of the session.
    /// </summary>
    public bool TempObject { get; set; }

    /// <summary>
    /// Returns true if this object was locked during the in-place edit. If the session is
    /// canceled, then this property is used to restore the original lock state.
    /// </summary>
    public bool LockedObject { get; set; }

    /// <summary>
    /// Indicates whether or not the item was locked before an in-place edit.
    /// </summary>
    public bool WasLocked { get; set; }

    /// <summary>
    /// Indicates whether or not the item was hidden before an in-place edit.
    /// </summary>
    public bool WasHidden { get; set; }

    /// <summary>
    /// True if the object is in a collection but is no longer part of the collection.
    /// Used for export objects when an fileobject is removed from the edit collection
    /// after it was added.
    /// </summary>
    public bool ItemWasRemoved { get; set; }

    public Guid InstanceRefId { get; set; }

    /// <summary>
    /// Copies the information from the source object to this. The copy does not include object ID.
    /// </summary>
    /// <param name="source">The source data.</param>
    public void From(BlockEditUserData source)
    {
      if (null == source)
        return;

      SelectedIRef = source.SelectedIRef;
      TempObject = source.TempObject;
      LockedObject = source.LockedObject;
      WasLocked = source.WasLocked;
      WasHidden = source.WasHidden;
      InstanceRefId = source.InstanceRefId;
      ItemWasRemoved = source.ItemWasRemoved;
      // Transform is copied along with the flags, so a duplicate keeps the same placement data.
      Transform = source.Transform;
    }

    public static bool Attach(
      RhinoObject rhinoObject,
      bool selectedIRef,
      bool tempObject,
      bool lockedObject,
      bool itemWasRemoved,
      Guid instanceRefId
      )
    {
      if (null == rhinoObject)
        return false;

      // Existing data is reused and overwritten, so an object never carries two BlockEdit records.
      var existing = Get(rhinoObject);
      var data = existing ?? new BlockEditUserData();

      data.SelectedIRef = selectedIRef;
      // A selected instance reference is never marked locked, temporary or removed, whatever the
      // arguments say.
      data.LockedObject = !selectedIRef & lockedObject;
      data.TempObject = !selectedIRef & tempObject;
      data.ItemWasRemoved = !selectedIRef & itemWasRemoved;
      // The lock and hidden state are taken from the object at the time of attaching, so this must
      // run before the edit changes them.
      data.WasLocked = rhinoObject.IsLocked;
      data.WasHidden = rhinoObject.IsHidden;
      data.InstanceRefId = instanceRefId;

      if (data.Attach(rhinoObject))
        return true;

      // Only data created here is disposed on failure. Data that was already attached stays owned
      // by the object.
      if (!ReferenceEquals(data, existing))
        data.Dispose();

      return false;
    }

    public bool Attach(ObjRef objRef)
    {
      return null != objRef && Attach(objRef.Object());
    }
    public bool Attach(RhinoObject rhinoObject)
    {
      if (null == rhinoObject)
        return false;

      // The user string is set even if adding the user data then fails.
      rhinoObject.Attributes.SetUserString(UserStringKey, " ");
      return rhinoObject.Attributes.UserData.Add(this);
    }

    public static BlockEditUserData Get(ObjRef objRef)
    {
      return null != objRef ? Get(objRef.Object()) : null;
    }
    public static BlockEditUserData Get(RhinoObject rhinoObject)
    {
      return null != rhinoObject
        ? rhinoObject.Attributes.UserData.Find(typeof(BlockEditUserData)) as BlockEditUserData
        : null;
    }

    public static bool Delete(ObjRef objRef)
    {
      return null != objRef && Delete(objRef.Object());
    }
    public static bool Delete(RhinoObject rhinoObject)
    {
      if (null == rhinoObject)
        return false;

      // The user string is cleared even when no user data is found, and then the method returns
      // false.
      rhinoObject.Attributes.SetUserString(UserStringKey, null);
      var data = Get(rhinoObject);

      return null != data && rhinoObject.Attributes.UserData.Remove(data);
    }
    public static bool Delete(ObjectAttributes attributes)
    {
      if (null == attributes)
        return false;

      attributes.SetUserString(UserStringKey, null);
      var data = attributes.UserData.Find(typeof(BlockEditUserData)) as BlockEditUserData;
      return null != data && attributes.UserData.Remove(data);
    }

    protected override void OnDuplicate(UserData source)
    {
      base.OnDuplicate(source);
      // A null source or one of another type leaves the base-duplicated state unchanged.
      From(source as BlockEditUserData);
    }

#region serialization (archive) methods

    public override string Description => string.Format(
      Localization.LocalizeString(
        "InPlaceBlockEdit user data; TempObject={0}, LockedObject={1}, SelectedIRef={2}, WasLocked={3} WasHidden={4}", this, 3),
        TempObject,
        LockedObject,
        SelectedIRef,
        WasLocked,
        WasHidden);

    /// <summary>
    /// The data is always saved with the object, whatever the flag values are.
    /// </summary>
    public override bool ShouldWrite => true;

    protected override bool Write(BinaryArchiveWriter archive)
    {
      const uint BEGIN_CHUNK = 0x40008000;
      const int MAJOR_VERSION = 1;
      const int MINOR_VERSION = 0;
      // Sub-minor 3 means the fields below are present. Read checks versions 1, 2 and 3 to gate
      // ItemWasRemoved, WasHidden and InstanceRefId. Write new fields last and raise this number.
      const int SUB_MINOR_VERSION = 3; // Sub chunk version for data

      if (!archive.BeginWrite3dmChunk(BEGIN_CHUNK, MAJOR_VERSION, MINOR_VERSION))
        return false;

      bool rc;
      if (archive.BeginWrite3dmChunk(BEGIN_CHUNK, MAJOR_VERSION, SUB_MINOR_VERSION))
      {
        // The order of these writes is the file format, and it must match Read field by field.
        archive.WriteBool(TempObject);
        archive.WriteBool(LockedObject);
        archive.WriteBool(SelectedIRef);
        archive.WriteBool(WasLocked);
        rc = !archive.WriteErrorOccured;

        if (rc)
        {
          archive.WriteBool(ItemWasRemoved);
          rc = !archive.WriteErrorOccured;
        }
        if (rc)
        {
          archive.WriteBool(WasHidden);
          rc = !archive.WriteErrorOccured;
        }
        if (rc)
        {
          archive.WriteGuid(InstanceRefId);
          rc = !archive.WriteErrorOccured;
        }

        if (!archive.EndWrite3dmChunk())
          rc = false;
      }
      else
        rc = false;

      if (!archive.EndWrite3dmChunk())
        rc = false;

      return rc;
    }

    protected override bool Read(BinaryArchiveReader archive)
    {
      const uint BEGIN_CHUNK = 0x40008000;
      const int MAJOR_VERSION = 1;
      const int MINOR_VERSION = 0;

      if (!archive.BeginRead3dmChunk(BEGIN_CHUNK, out int major_version, out int minor_version))
        return false;

      bool rc = true;
      if (MAJOR_VERSION == major_version && minor_version >= MINOR_VERSION)
      {
        if (archive.BeginRead3dmChunk(BEGIN_CHUNK, out int sub_major_version, out int sub_minor_version))
        {
          try
          {
            // These four fields are present in every sub-minor version. Fields missing from older
            // files keep their current values.
            TempObject = archive.ReadBool();
            LockedObject = archive.ReadBool();
            SelectedIRef = archive.ReadBool();
            WasLocked = archive.ReadBool();
            rc = !archive.ReadErrorOccured;

            if (rc && sub_minor_version >= 1)
            {
              ItemWasRemoved = archive.ReadBool();
              rc = !archive.ReadErrorOccured;
            }

            if (rc && sub_minor_version >= 2)
            {
              WasHidden = archive.ReadBool();
              rc = !archive.ReadErrorOccured;
            }

            if (rc && sub_minor_version >= 3)
            {
              InstanceRefId = archive.ReadGuid();
              rc = !archive.ReadErrorOccured;
            }
          }
          catch (Exception)
          {
            rc = false;
          }

          if (!archive.EndRead3dmChunk(true))
            rc = false;
        }
        else
          rc = false;
      }

      if (!archive.EndRead3dmChunk(true))
        rc = false;

      return rc;
    }

#endregion serialization (archive) methods
  }
}
