/*
 * Writes the program's messages to the Windows event log and reads them back. Write stores each
 * message as three CSV fields: level, text and version. GetLogLines parses those fields into
 * SolbeLor line objects, and SaveToCsv and SaveToJson export entries to files. After each export a
 * marker entry is logged, and the next export scans backward for the latest marker so it only
 * emits newer entries. HostId caches a machine GUID from the registry and stamps it on exports.
 * The static CallerId, when set, adds a user id and email to lines and rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;


namespace DorriMex
{
	static class Log
	{
    /// <summary>
    /// Event id that marks debug entries: Debug passes it to Write, and SaveToCsv drops Information
    /// entries carrying it, so both rely on this one value.
    /// </summary>
    static int DebugEventId = 1024;

    /// <summary>
    /// Optional caller identity; while null, GetLogLines and SaveToCsv fill the user fields with
    /// Guid.Empty or empty strings.
    /// </summary>
    static public SolbeLor.CallerId CallerId { get; set; } 

    static public SolbeLor.EventLogCollection GetLogLines()
    {
      var collection = new SolbeLor.EventLogCollection();
      var eventLogs = System.Diagnostics.EventLog.GetEventLogs();

      foreach (var eventLog in eventLogs)
      {
        if (eventLog.LogDisplayName == "TelteRa")
        {
          var entries = eventLog.Entries;
          var start = 0;
          var userEmail = "";
          var userId = Guid.Empty;
          if (null != CallerId)
          {
            userEmail = CallerId.UserEmail;
            userId = CallerId.UserId;
          }
          for (int i = start; i < entries.Count; i++)
          {
            var entry = entries[i];
            if (entry.Source != Program.EventLogSource)
              continue;
            SolbeLor.EventLogLine logLine = new SolbeLor.EventLogLine();
            logLine.UtcDate = entry.TimeGenerated.ToUniversalTime();
            logLine.HostId = Log.HostId;
            logLine.UserId = userId;
            logLine.UserEmail = userEmail;
            var message = entry.Message;
            // The text is cut at the first and last comma because Write stores level,text,version;
            // e.g. Warning,"a, b",v gives level Warning, text "a, b" with its quotes kept, and
            // version v. Entries without two commas make the Substring or Version.Parse calls
            // throw.
            var indexOfFirstSeparator = message.IndexOf(',');
            var indexOfLastSeparator = message.LastIndexOf(',');
            SolbeLor.LogLevel logLevel = 0;
            // When the level field does not name a LogLevel value, TryParse leaves logLevel at 0.
            Enum.TryParse<SolbeLor.LogLevel>(message.Substring(0, indexOfFirstSeparator), out logLevel);
            logLine.LogLevel = logLevel;
            logLine.ServiceVersion = Version.Parse(message.Substring(indexOfLastSeparator + 1));
            logLine.Message = message.Substring(indexOfFirstSeparator + 1, indexOfLastSeparator - indexOfFirstSeparator - 1);
            collection.Add(logLine);
          }
        }
      }
      return collection;
    }
    /// <summary>
    /// Copies every entry of each log with the given display name into one list, in stored order,
    /// so the export methods can index it and scan it backward.
    /// </summary>
    static List<EventLogEntry> GetEventLogEntries(string logName)
    {
      var eventLogs = EventLog.GetEventLogs();
      var entriesCollection = new List<EventLogEntry>();
      foreach(var eventLog in eventLogs)
      {
        if (eventLog.LogDisplayName != logName)
          continue;
        foreach(EventLogEntry entry in eventLog.Entries)
        {
          entriesCollection.Add(entry);
        }
      }
      return entriesCollection;
    }

    /// <summary>
    /// Scans backward from the newest entry for one from logSource whose message contains content
    /// and returns its index. The loop stops at index 1, so with no match it returns 0. E.g. for
    /// entries [A,B,M,C] with M matching, it returns 2 and the caller starts exporting at 3.
    /// </summary>
    static int GetLastMatchingEntry(List<EventLogEntry> entries, string logSource, string content)
    {
      int start = 0;
      start = entries.Count - 1;
      for (; start > 0; start--)
      {
        var entry = entries[start];
        if (entry.Source != logSource)
          continue;

        if (entry.Message.Contains(content) && entry.Source == logSource)
        {
          break;
        }
      }
      return start;
    }

    /// <summary>
    /// Exports entries from logSource written after the latest ExportedAsJson marker as
    /// {"AnalyticsData":[...],"HostId":"..."} and then logs a fresh marker. Returns true whenever
    /// it finishes; failures surface as exceptions.
    /// </summary>
    public static bool SaveToJson(string filename, string logSource)
    {
      Debug("Creating directory for {0}", filename);
      Directory.CreateDirectory(Path.GetDirectoryName(filename));
      Debug("Opening file {0} for writing", filename);
      // Open in write mode
      var entries = GetEventLogEntries("TelteRa");
      using (TextWriter file = new StreamWriter(filename))
      {
        var start = GetLastMatchingEntry(entries, logSource, "ExportedAsJson");
        // Steps past the marker itself; a start of 0 means no marker was found, so the first entry
        // is kept.
        if (start > 0)
          start++;
        StringBuilder fileContents = new StringBuilder();
          fileContents.Append("{");
          fileContents.Append("\"AnalyticsData\":[");
          bool insertedFirstLine = false;
        for (int i = start; i < entries.Count; i++)
        {
          var entry = entries[i];
          if (entry.Source != logSource)
            continue;
          // writing stuff a la JSON here...
          if (insertedFirstLine)
            fileContents.Append(",");
          string json = entry.Message.Trim();
          if (json.StartsWith("{") && json.EndsWith("}"))
          {
            // Trailing braces are stripped so TimeUtc can be appended before the two closing
            // braces below. For the fallback, {"UxEvent":"Unknown","Data":{"Value":"x" plus
            // ,"TimeUtc":"..."}} puts TimeUtc inside Data, as it does for a message ending in a
            // nested object.
            fileContents.Append( json.TrimEnd('}'));
          }
          else
          {
            fileContents.Append("{\"UxEvent\":\"Unknown\",\"Data\":{\"Value\":" + ObjectToJson(json));
          }
          fileContents.Append(",\"TimeUtc\":" + ObjectToJson(entry.TimeGenerated.ToUniversalTime()));
          fileContents.Append("}");
          fileContents.Append("}");
          insertedFirstLine = true;
        }
        fileContents.Append("],");
        fileContents.Append("\"HostId\":" + ObjectToJson(HostId.ToString()));
        fileContents.Append("}");
        file.Write(fileContents.ToString());
        file.Flush();
        file.Close();
        // The marker goes straight to the event log as raw text, not through Write, so it has no
        // CSV fields; GetLastMatchingEntry finds it by substring.
        EventLog.WriteEntry(logSource, "ExportedAsJson");
      }
      return true;
    }

    /// <summary>
    /// Writes one CSV row per program entry after the last export marker, then calls
    /// Success("Exported"). Write stores that call as Success,Exported,version, which the next run
    /// matches with "Success,Exported".
    /// </summary>
    public static void SaveToCsv(string filename)
    {
      var includeDebugMessages = false;
      Debug("Creating directory for {0}", filename);
      Directory.CreateDirectory(Path.GetDirectoryName(filename));
      Debug("Opening file {0} for writing", filename);
      // Open in write mode
      var entries = GetEventLogEntries("TelteRa");
      using (TextWriter file = new StreamWriter(filename))
      {
        // Skip older entries that have been reported already
        var start = GetLastMatchingEntry(entries, Program.EventLogSource, "Success,Exported");
        if (start > 0)
          start++;
        var userEmail = "";
        var userId = "";
        if(null != CallerId)
        {
          userEmail = CallerId.UserEmail;
          userId = CallerId.UserId.ToString();
        }
        // Write header to file
        file.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6}",
          EscapeCsvField("Timestamp"),
          EscapeCsvField("EventType"),
          EscapeCsvField("Message"),
          EscapeCsvField("Version"),
          EscapeCsvField("HostId"),
          EscapeCsvField("UserId"),
          EscapeCsvField("UserEmail")
          ));
        for (int i = start; i < entries.Count; i++)
        {
          var entry = entries[i];
          if (entry.Source != Program.EventLogSource)
            continue;
          // A row is dropped only for Information entries with the debug id while
          // includeDebugMessages is false.
          if (includeDebugMessages || entry.EntryType != EventLogEntryType.Information || entry.InstanceId != DebugEventId)
            // Skip debug messages
            file.WriteLine(string.Format("{0},{1},{2},{3},{4}",
                          EscapeCsvField(entry.TimeGenerated.ToUniversalTime().ToString("s")), // Timestamp
                          entry.Message,
                          EscapeCsvField(HostId.ToString()),
                          EscapeCsvField(userId), // User Id
                          EscapeCsvField(userEmail))); // User email
        }
        file.Flush();
        file.Close();
        // The marker is logged only after the file is closed; if an earlier step throws, no marker
        // is written and the next export repeats these entries.
        Success("Exported");
      }
    }

    static string EscapeControlChars(string s)
    {
      var sb = new StringBuilder();
      for (int i = 0; i < s.Length; i++)
      {
        if (Char.IsControl(s, i))
        {
          sb.Append(string.Format("\\u{0}", Convert.ToInt32(s[i]).ToString("X4"), i));
        }
        else if (s[i] == '\\')
        {
          sb.Append("\\\\");
        }
        else if (s[i] == '"')
        {
          sb.Append("\\\"");
        }
        else
        {
          sb.Append(s[i]);
        }
      }
      return sb.ToString();
    }
    /// <summary>
    /// null gives null and the listed numeric types are emitted bare via ToString. bool gives true
    /// or false. A DateTime gives a quoted UTC time in sortable "s" form (yyyy-MM-ddTHH:mm:ss, no
    /// zone). Strings and any other object are quoted after escaping their ToString text.
    /// </summary>
    static string ObjectToJson(object value)
    {
      var sb = new StringBuilder();
      if (null == value)
      {
        return "null";
      }
      else if (value is string)
      {
        sb.Append("\"");
        sb.Append(EscapeControlChars((string)value));
        sb.Append("\"");
        return sb.ToString();
      }
      else if (value is DateTime)
      {
        var date = ((DateTime)value).ToUniversalTime();
        sb.Append("\"");
        sb.Append(date.ToString("s"));
        sb.Append("\"");
        return sb.ToString();
      }
      else if (value is int || value is double || value is Double || value is Int16 || value is Int32 || value is Int64 || value is float)
      {
        return value.ToString();
      }
      else if (value is bool)
      {
        if ((bool)value)
        {
          return "true";
        }
        return "false";
      }
      sb.Append("\"");
      sb.Append(EscapeControlChars(value.ToString()));
      sb.Append("\"");
      return sb.ToString();
    }

    /// <summary>
    /// Null or whitespace is returned unchanged, and double quotes become \". The field is wrapped
    /// in quotes only if it holds CR, LF or a comma, e.g. a,b gives "a,b" while a"b gives a\"b
    /// unquoted.
    /// </summary>
    private static string EscapeCsvField(string field)
    {
      if (string.IsNullOrWhiteSpace(field)) return field;
      var charsToEscape = "\r\n,".ToCharArray();
      bool escape = false;
      foreach (var c in charsToEscape)
      {
        if (field.Contains(c))
        {
          escape = true;
        }
      }
      string escapedField = field.Replace("\"", "\\\"");
      if (escape)
      {
        escapedField = "\"" + escapedField + "\"";
      }
      return escapedField;
    }

    /// <summary>
    /// The machine id is cached in m_hostId after the first success. It comes from the Instance
    /// value under a LocalMachine software key opened for writing; when that value is missing or
    /// not a GUID, a new GUID is generated and stored back.
    /// </summary>
    public static Guid HostId
    {
      get
      {
        try
        {
          if (m_hostId != Guid.Empty)
          {
            return m_hostId;
          }
          var regKey= Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\TelteRa\", true);
          var strValue=regKey.GetValue("Instance") as string;
          if (null==strValue || false == Guid.TryParse(strValue, out m_hostId))
	        {
	          m_hostId = Guid.NewGuid();
            regKey.SetValue("Instance", m_hostId.ToString());
          }
          return m_hostId;
        }
        catch (Exception)
        {
          return Guid.Empty;
        }
      }
    }

    public static void Debug(string format, params object[] args)
    {
      Write(DebugEventId, SolbeLor.LogLevel.Debug, format, args);
    }

    static void Success(int eventId, string message, params object[] args)
    {
      Write(eventId, SolbeLor.LogLevel.Success, message, args);
    }
    /// <summary>
    /// The public level overloads pass event id 0, which makes Write use the WriteEntry overload
    /// without an id.
    /// </summary>
    public static void Success(string message, params object[] args)
    {
      Success(0, message, args);
    }
    static void Warning(int eventId, string message, params object[] args)
    {
      Write(eventId, SolbeLor.LogLevel.Warning, message, args);
    }
    public static void Warning(string message, params object[] args)
    {
      Warning(0, message, args);
    }
    static void Error(int eventId, string message, params object[] args)
    {
      Write(eventId, SolbeLor.LogLevel.Error, message, args);
    }
    public static void Error(string message, params object[] args)
    {
      Error(0, message, args);
    }
    public static void Exception(Exception ex)
    {
      Exception(ex, null);
    }
    /// <summary>
    /// Appends the optional message, then each exception in the InnerException chain, outermost
    /// first. Every exception after the first text gets the "Inner Exception: " prefix, including
    /// the outermost one when a message was given. The result is logged with event id 65535.
    /// </summary>
    public static void Exception(Exception ex, string message, params object[] args)
    {
      StringBuilder b = new StringBuilder();
      if (!string.IsNullOrWhiteSpace(message))
      {
        b.Append(message).Append("\r\n");
      }

    Exception e= ex;
    while (null != e)
    {
      if (b.Length > 0)
        b.Append("\r\n\r\nInner Exception: ");
      else
        b.Append("Exception: ");
        b.Append(e.GetType().ToString());
        b.Append("\r\n").Append(e.Message);
        b.Append("\r\n").Append(e.Source);
        b.Append("\r\n").Append(e.Message);
        b.Append("\r\n").Append(e.StackTrace);
      e = e.InnerException;
    }
      Write(65535, SolbeLor.LogLevel.Exception, b.ToString(), args);
    }
    /// <summary>
    /// Never throws: any failure, formatting included, is swallowed and the entry is lost.
    /// </summary>
    static void Write(int eventId, SolbeLor.LogLevel level, string message, object[] args)
    {
      try
      {
        var eventType = EventLogEntryType.Information;
        // Success maps to SuccessAudit, while Debug and unknown levels become Information, which
        // SaveToCsv separates from other Information entries by event id.
        switch (level)
        {
          case SolbeLor.LogLevel.Warning:
            eventType = EventLogEntryType.Warning;
            break;
          case SolbeLor.LogLevel.Error:
          case SolbeLor.LogLevel.Exception:
            eventType = EventLogEntryType.Error;
            break;
          case SolbeLor.LogLevel.Success:
            eventType = EventLogEntryType.SuccessAudit;
            break;
          case SolbeLor.LogLevel.Debug:
          default:
            eventType = EventLogEntryType.Information;
            break;
        }
        if (null != args)
        {
          // Each {n} becomes {{{n}}} before formatting, so arguments come out wrapped in braces:
          // "Opening file {0}" with C:\a.txt gives "Opening file {C:\a.txt}". Double quotes are
          // then swapped for single quotes.
          message = string.Format(System.Text.RegularExpressions.Regex.Replace(message, @"\{(\d+)\}", "{{{$1}}}"), args);
          message = message.Replace("\"", "'");
        }
        // Stores the entry as level,text,version with each field CSV-escaped; GetLogLines and
        // SaveToCsv both depend on this layout.
        message = string.Format("{0},{1},{2}", EscapeCsvField(level.ToString()), EscapeCsvField(message), EscapeCsvField(Program.TelteRaUpdateVersion.ToString()));
        if (eventId > 0)
        {
          EventLog.WriteEntry(Program.EventLogSource, message, eventType, eventId);
        }
        else
        {
          EventLog.WriteEntry(Program.EventLogSource, message, eventType);
        }
      }
      catch (Exception) { }
    }
    static Guid m_hostId = Guid.Empty;
	}
}
