/*
 * Holds the program's saved preferences: the last interface and tab, plus a list of per-interface
 * limits, all exposed as public read/write properties that XmlSerializer writes and reads.
 * Settings owns the list, finds entries by name ignoring case and replaces them on update. copy
 * builds a deep copy, so edits to the copy leave the original alone. InterfaceSettings keeps its
 * duration as a TimeSpan but shows it to XML as whole seconds.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PPC_InterfaceMonitor
{
  [Serializable()]
  public class Settings
  {
    /// <summary>
    /// Default used until a loaded file supplies its own value.
    /// </summary>
    private string _lastInterface = "WLN";
    private int _lastTab;
    private List<InterfaceSettings> _interfaceSettings = new List<InterfaceSettings>();

    public Settings()
    {
    }

    /// <summary>
    /// Copies each list entry into a new InterfaceSettings, so the two objects share no entries.
    /// </summary>
    public Settings(Settings copyValues)
    {
      this._lastInterface = copyValues._lastInterface;
      this._lastTab = copyValues._lastTab;
      foreach (InterfaceSettings interfaceSettings
          in copyValues._interfaceSettings)
      {
        this._interfaceSettings.Add(new InterfaceSettings(interfaceSettings));
      }
    }

    public string LastInterface
    {
      get
      {
        return _lastInterface;
      }

      set
      {
        _lastInterface = value;
      }
    }

    public int LastTab
    {
      get
      {
        return _lastTab;
      }

      set
      {
        _lastTab = value;
      }
    }

    [XmlArray]
    public List<InterfaceSettings> InterfaceSettings
    {
      get
      {
        return _interfaceSettings;
      }

      set
      {
        _interfaceSettings = value;
      }
    }

    public Settings copy()
    {
      return new Settings(this);
    }

    /// <summary>
    /// Returns the first entry whose name matches ordinally ignoring case, e.g. "wln" finds "WLN";
    /// a null or empty name, or no match, gives null.
    /// </summary>
    public InterfaceSettings getInterfaceSettings(string interfaceName)
    {
      if (!String.IsNullOrEmpty(interfaceName))
      {
        for (int i = 0; i < _interfaceSettings.Count; i++)
        {
          if (_interfaceSettings[i].Name.Equals(interfaceName, StringComparison.OrdinalIgnoreCase))
          {
            return _interfaceSettings[i];
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Removes the stored match and appends the argument, so the updated entry moves to the end of
    /// the list; without a usable name it is appended with nothing removed.
    /// </summary>
    public void updateInterfaceSettings(InterfaceSettings interfaceSettings)
    {
      InterfaceSettings matchSettings = null;
      if (interfaceSettings != null
        && !String.IsNullOrEmpty(interfaceSettings.Name))
      {
        matchSettings = getInterfaceSettings(interfaceSettings.Name);
        if (matchSettings != null)
        {
          this._interfaceSettings.Remove(matchSettings);
        }
      }

      this._interfaceSettings.Add(interfaceSettings);
    }
  }

  [Serializable()]
  public class InterfaceSettings
  {
    private string _name = "";
    private TimeSpan _duartionLimit = TimeSpan.Zero;
    private long _trafficLimit;

    public InterfaceSettings()
    {
    }

    public InterfaceSettings(InterfaceSettings copyValues)
    {
      this._name = copyValues._name;
      this._duartionLimit = copyValues._duartionLimit;
      this._trafficLimit = copyValues._trafficLimit;
    }

    public string Name
    {
      get
      {
        return _name;
      }

      set
      {
        _name = value;
      }
    }

    /// <summary>
    /// XML form in whole seconds: setting 90 stores 900,000,000 ticks (10,000,000 per second), and
    /// a 1.5 second span reads back as 1.
    /// </summary>
    public long DurationLimit
    {
      get
      {
        return (long)_duartionLimit.TotalSeconds;
      }

      set
      {
        _duartionLimit = new TimeSpan(value * 10000000);
      }
    }

    public long TrafficLimit
    {
      get
      {
        return _trafficLimit;
      }

      set
      {
        _trafficLimit = value;
      }
    }

    /// <summary>
    /// Kept out of the XML so the duration is written only once, as seconds.
    /// </summary>
    [XmlIgnoreAttribute()]
    public TimeSpan DurationLimit_EX
    {
      get
      {
        return _duartionLimit;
      }

      set
      {
        _duartionLimit = value;
      }
    }
  }
}
