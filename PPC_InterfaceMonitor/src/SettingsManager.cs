/*
 * Keeps one Settings object in memory and moves it to and from an XML file: load replaces it with
 * the deserialized file contents and save writes it out. Each returns true on success, or closes
 * the stream and returns false on any exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PPC_InterfaceMonitor
{
  public class SettingsManager
  {
    private Settings settings = new Settings();

    /// <summary>
    /// settings is reassigned only after deserializing succeeds, so a failed load keeps the
    /// previous settings.
    /// </summary>
    public bool load(string path)
    {
      StreamReader stream = null;
      try
      {
        stream = new StreamReader(path);
        XmlSerializer xSerializer = new XmlSerializer(settings.GetType());
        settings = (Settings)xSerializer.Deserialize(stream);
        stream.Close();
      }
      catch (Exception)
      {
        if (stream != null)
        {
          stream.Close();
        }

        return false;
      }
      return true;
    }

    public bool save(string path)
    {
      StreamWriter stream = null;
      try
      {
        // StreamWriter creates the file or overwrites an existing one.
        stream = new StreamWriter(path);
        XmlSerializer xSerializer = new XmlSerializer(settings.GetType());
        xSerializer.Serialize(stream, settings);
        stream.Close();
      }
      catch (Exception)
      {
        if (stream != null)
        {
          stream.Close();
        }

        // Like load, a failed save returns false, which the caller reports.
        return false;
      }
      return true;
    }

    /// <summary>
    /// Hands out the live object, so changes made through it are written by the next save.
    /// </summary>
    public Settings Settings
    {
      get
      {
        return settings;
      }

      set
      {
        settings = value;
      }
    }

    /// <summary>
    /// Returns the stored entry itself, so edits to it change the managed settings directly.
    /// </summary>
    public InterfaceSettings getInterfaceSettings(string interfaceName)
    {
      return settings.getInterfaceSettings(interfaceName);
    }

    public void updateInterfaceSettings(InterfaceSettings interfaceSettings)
    {
      settings.updateInterfaceSettings(interfaceSettings);
    }
  }
}
