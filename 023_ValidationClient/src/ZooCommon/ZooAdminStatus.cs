/*
 * Data contract that pairs a license header with a license status; ExtensionData keeps unknown
 * serialized members across round trips. The constructor creates and initializes both parts.
 * IsValid requires both parts to be valid and turns any exception into false.
 */
using System.Runtime.Serialization;

namespace ZooCommon
{
	[DataContract]
	public class ZooAdminStatus : IExtensibleDataObject
	{
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		#endregion

		[DataMember]
		public ZooLicenseHeader LicenseHeader { get; set; }

		[DataMember]
		public ZooLicenseStatus LicenseStatus { get; set; }

		public ZooAdminStatus()
		{
			LicenseHeader = new ZooLicenseHeader();
			LicenseStatus = new ZooLicenseStatus();
			Initialize();
		}

		public void Initialize()
		{
			LicenseHeader.Initialize();
			LicenseStatus.Initialize();
		}

		public bool IsValid()
		{
			bool rc = false;
			try
			{
				rc = LicenseHeader.IsValid();
				if (rc)
				{
					rc = LicenseStatus.IsValid();
				}
			}
			catch
			{
				rc = false;
			}
			return rc;
		}
	}
}
