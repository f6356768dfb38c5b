/*
 * Holds the user's registration details, fills them from stored registry strings when constructed
 * and writes them back on Save. Text fields map to string keys one by one, country and profession
 * are kept as integer text, and the chosen product and discipline ids as comma lists.
 * EmailAddressesMatchAndAreNotEmpty checks the two email fields, and GetPostData builds a
 * URL-encoded form body from the license model and these fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino;
using System.Reflection;
using System.Text;
using EtoUI.Model;
using Rhino.Runtime;
using Rhino.UI;
using ValidationClient.UI;
using ValidationClient.UI.Models;

namespace EtoUI.Model
{
  public class Registration
  {
    /// <summary>
    /// DisciplineIds and ProductIds return these same lists, so changes made through the properties
    /// or the Set methods reach Save and GetPostData.
    /// </summary>
    private readonly List<int> disciplineIds = new List<int>();
    private readonly List<int> productIds = new List<int>();

    public Registration()
    {
      // Load only adds ids and skips ones already present, so calling it again on an existing
      // instance merges stored ids into the lists rather than replacing them.
      Load();
    }
    #region properties

    public string Name { get; set; }
    /// <summary>
    /// PhoneticName and UpgradeCDKey are not loaded or saved; they reach the server only through
    /// GetPostData for the current instance.
    /// </summary>
    public string PhoneticName { get; set; }
    public string Organization { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip2 { get; set; }
    public string Zip { get; set; }
    public int CountryId { get; set; }
    public string Phone { get; set; }
    public string Fax { get; set; }
    public List<int> DisciplineIds => disciplineIds;
    public int ProfessionId { get; set; }
    public List<int> ProductIds => productIds;
    public string EmailAddress { get; set; }
    public string ConfirmEmailAddress { get; set; }
    public string UpgradeCDKey { get; set; }

    #endregion

    /// <summary>
    /// Check that the email addresses do not mismatch
    ///  </summary>
    public bool EmailAddressesMatchAndAreNotEmpty(out string errorMessage)
    {
      try
      {
        // MailAddress throws on null, empty or malformed text; the catch-all turns any exception
        // into a failed check with a message.
        new System.Net.Mail.MailAddress(EmailAddress);
      }
      catch
      {
        errorMessage = Localization.LocalizeString("Please enter your email address", 1);
        return false;
      }
      try
      {
        new System.Net.Mail.MailAddress(ConfirmEmailAddress);
      }
      catch
      {
        errorMessage = Localization.LocalizeString("Please confirm your email address", 2);
        return false;
      }

      if (EmailAddress.ToLower() != ConfirmEmailAddress.ToLower())
      {
        errorMessage = Localization.LocalizeString("The email addresses you entered do not match.", 3);
        return false;
      }

      errorMessage = "";
      return true;
    }

    public void Load()
    {
      Name = Util.GetRegistryString("name");
      EmailAddress = Util.GetRegistryString("email");
      ConfirmEmailAddress = Util.GetRegistryString("confirmEmail");
      Organization = Util.GetRegistryString("company");
      Address1 = Util.GetRegistryString("address1");
      Address2 = Util.GetRegistryString("address2");
      City = Util.GetRegistryString("city");
      Zip = Util.GetRegistryString("zip");
      Zip2 = Util.GetRegistryString("zip2");
      State = Util.GetRegistryString("state");
      Phone = Util.GetRegistryString("phone");
      Fax = Util.GetRegistryString("fax");


      string val = Util.GetRegistryString("country");
      int theVal = 0;
      // A missing or non-numeric value fails TryParse and leaves CountryId as it was, 0 on a new
      // instance.
      if (Int32.TryParse(val, out theVal))
        CountryId = theVal;

      var products = GetRegistryIntArray("products");
      foreach (var item in products)
      {
        SetProduct(item, true);
      }

      var disciplines = GetRegistryIntArray("disciplines");
      foreach (var item in disciplines)
      {
        SetDiscipline(item, true);
      }

      val = Util.GetRegistryString("profession");
      theVal = 0;
      if (Int32.TryParse(val, out theVal))
        ProfessionId = theVal;
    }

    /// <summary>
    /// Reads a comma list of ints, skipping entries that do not parse: "3,abc, 5" gives 3 and 5,
    /// and a blank or missing value gives an empty list.
    /// </summary>
    IEnumerable<int> GetRegistryIntArray(string name)
    {
      var rc = new List<int>();
      var value = Util.GetRegistryString(name);
      if (!String.IsNullOrWhiteSpace(value))
      {
        try
        {
          var strArray = value.Split(new[] {','});
          foreach (var item in strArray)
          {
            int theVal;
            if (Int32.TryParse(item, out theVal))
              rc.Add(theVal);
          }
        }
        catch
        {
        }
      }

      return rc;
    }

    public void Save()
    {
      Util.SetRegistryString("name", Name);
      // The email keys are written only when non-blank, so clearing a field keeps the old stored
      // address, which the next Load brings back.
      if( !string.IsNullOrWhiteSpace(EmailAddress) )
        Util.SetRegistryString("email", EmailAddress);
      if (!string.IsNullOrWhiteSpace(ConfirmEmailAddress))
        Util.SetRegistryString("confirmEmail", ConfirmEmailAddress);
      Util.SetRegistryString("company", Organization);
      Util.SetRegistryString("address1", Address1);
      Util.SetRegistryString("address2", Address2);
      Util.SetRegistryString("city", City);
      Util.SetRegistryString("zip", Zip);
      Util.SetRegistryString("zip2", Zip2);
      Util.SetRegistryString("state", State);
      Util.SetRegistryString("phone", Phone);
      Util.SetRegistryString("fax", Fax);

      Util.SetRegistryString("country", string.Format("{0}", CountryId));
      // Lists are joined as "3,5", the same format GetRegistryIntArray reads back.
      Util.SetRegistryString("products", string.Join(",", ProductIds));
      Util.SetRegistryString("disciplines", string.Join(",", DisciplineIds));

      Util.SetRegistryString("profession", ProfessionId.ToString());
    }

    public void SetDiscipline(int id, bool val)
    {
      // Adds only when absent and removes only when present, so the list never holds duplicates
      // and removing an unlisted id does nothing; SetProduct follows the same rule.
      var val2 = DisciplineIds.Contains(id);
      if (val && !val2)
      {
        DisciplineIds.Add(id);
      }
      else if (!val && val2)
      {
        DisciplineIds.Remove(id);
      }
    }

    public void SetProduct(int id, bool val)
    {
      var val2 = ProductIds.Contains(id);
      if (val && !val2)
      {
        ProductIds.Add(id);
      }
      else if (!val && val2)
      {
        ProductIds.Remove(id);
      }
    }

    /// <summary>
    /// Returns the post data based on what's in this class.
    /// </summary>
    public string GetPostData(LicenseUiModel licenseUiModel)
    {
      // Each key is added once; Add would throw on a repeated key.
      Dictionary<string, string> postDict = new Dictionary<string, string>();
      StringBuilder postData = new StringBuilder();

      postDict.Add("cdkey", licenseUiModel.License.Data.ProductLicense);

      postDict.Add("email", licenseUiModel.License.Data.RegisteredEmail);
      postDict.Add("upgrade_key", UpgradeCDKey);
      if (licenseUiModel.CalledFromZoo)
      {
        postDict.Add("called_from_zoo", "1");
      }
      postDict.Add("client_version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
      postDict.Add("device_id", HostUtils.DeviceId.ToString());
      postDict.Add("device_name", HostUtils.DeviceName);
      postDict.Add("license_id", licenseUiModel.ZooClientParameters.LicenseGuid.ToString());

      // With SkipRegistration set, only the license, client and device keys are sent.
      if (!licenseUiModel.SkipRegistration)
      {
        postDict.Add("locale", Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier.ToString());
        postDict.Add("name", Name);
        postDict.Add("name_pronounce", PhoneticName);
        postDict.Add("organization", Organization);
        postDict.Add("address1", Address1);
        postDict.Add("address2", Address2);
        postDict.Add("city", City);
        postDict.Add("state", State);
        // Zip "12345" with Zip2 "6789" posts zip=12345-6789; a blank Zip2 posts Zip alone.
        if (!string.IsNullOrWhiteSpace(Zip2))
        {
          postDict.Add("zip", Zip + "-" + Zip2);
        }
        else
        {
          postDict.Add("zip", Zip);
        }
        postDict.Add("country", CountryId.ToString(CultureInfo.InvariantCulture));
        postDict.Add("phone", Phone);
        postDict.Add("fax", Fax);
        postDict.Add("p", string.Join(",", DisciplineIds));
        postDict.Add("profession", ProfessionId.ToString(CultureInfo.InvariantCulture));
        postDict.Add("s", string.Join(",", ProductIds));
      }

      // load up the post data
      foreach (var key in postDict.Keys)
      {
        string val = postDict[key];
        // Null or empty values are dropped entirely, so no bare "key=" pairs appear; an empty
        // Address2 is simply omitted.
        if (String.IsNullOrEmpty(val)) continue;
        if (postData.Length > 0) // add the seperator if we need to
          postData.Append("&");
        // Values are percent-encoded, so a Name of "A B" becomes name=A%20B; keys are used as
        // written.
        postData.Append(key).Append("=").Append(Uri.EscapeDataString(val));
      }

      return postData.ToString();
    }

  }
}
