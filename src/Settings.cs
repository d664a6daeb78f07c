/*
 * Holds user settings (language, night mode, font size, sound, music, launch count, reading state)
 * and stores them as UTF-8 XML in settings.xml under persistentDataPath using XmlSerializer.
 * SavedSettings loads that file, or creates and writes defaults when it is absent or unreadable.
 * Encode and DecodeSettings do the same conversion through strings. Only NightModeEnabled and
 * FontSize raise change events.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class Settings
{
    public event Action OnNightModeChanged = () => { };
    public event Action OnFontSizeModeChanged = () => { };
    /// <summary>
    /// Public field, so XmlSerializer writes it; ScreenManager.Start reads and decrements it.
    /// </summary>
    public int LaunchNumber = 1;

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor. BookState starts non-null and is
    /// replaced when the XML contains one.
    /// </summary>
    public Settings()
    {
        BookState = new BookState();
    }

    public BookState BookState { get; set; }

    public static string FilePath  => Application.persistentDataPath + Path.DirectorySeparatorChar + "settings.xml";

    /// <summary>
    /// Copies only BookState and Saved from disk; other values and event subscribers stay as they
    /// are.
    /// </summary>
    public void Reload()
    {
        Settings loaded = SavedSettings;
        BookState = loaded.BookState;
		this.Saved = loaded.Saved;
	}

    /// <summary>
    /// Load or create save file
    /// </summary>
    public static Settings SavedSettings
    {
        get
        {
            if (File.Exists(FilePath))
            {
                // The second argument detects the encoding from a byte order mark.
                using (TextReader Sr = new StreamReader(FilePath, true))
                    try
                    {
                        var Xs = new XmlSerializer(typeof(Settings));
                        // A document with a DTD throws and is handled like any other unreadable
                        // file.
                        return (Settings)Xs.Deserialize(XmlReader.Create(Sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));
                    }
                    catch (Exception e)
                    {
                        Sr.Dispose();
                        Debug.LogErrorFormat("Settings file read exception, {0}", e);
                    }
            }
            // Reached when the file is missing or failed to parse; in the latter case the
            // unreadable file is overwritten with defaults.
            var result = new Settings();
            result.Save();
            return result;
        }
    }

    /// <summary>
    /// Produces the same XML as Save, but as a string. Saved is stamped first and restored if
    /// serialization fails, in which case an empty string is returned.
    /// </summary>
    public string Encode()
	{
		var prevTime = this.Saved;
	    this.Saved = DateTime.Now;

	    try
	    {
			var Xs = new XmlSerializer(typeof(Settings));

		    var settings = new XmlWriterSettings
		    {
			    Encoding = Encoding.UTF8,
			    Indent = true,
		    };
		    // Because output goes to a StringWriter, the XML declaration names its UTF-16 encoding
		    // rather than the UTF8 setting.
		    using(var sw = new StringWriter())
		    {
				using (var textWriter = XmlWriter.Create(sw, settings))
				{
				    Xs.Serialize(textWriter, this);
				}
			    return sw.ToString();
		    }
		}
	    catch (Exception xe)
	    {
		    Debug.LogError(xe);
		    this.Saved = prevTime;
		    return string.Empty;
		}
	}

	/// <summary>
	/// The string counterpart of SavedSettings: it returns defaults on any parse failure.
	/// </summary>
	public static Settings DecodeSettings(string xmlString)
	{
	    using (TextReader Sr = new StringReader(xmlString))
		    try
		    {

			    var Xs = new XmlSerializer(typeof(Settings));
			    Settings temp = (Settings)Xs.Deserialize(XmlReader.Create(Sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));
			    Debug.LogFormat("Night Mode loaded: {0}", temp.NightModeEnabled);
			    return temp;
		    }
		    catch (Exception e)
		    {
			    Sr.Dispose();
			    Debug.LogErrorFormat("Settings file read exception, {0}", e);
		    }
		var result = new Settings();
	    // Defaults are written only where no settings file exists, so the user's file is kept.
	    if (!File.Exists(FilePath))
	    {
		    result.Save();
	    }
	    return result;
    }


    #region Save/Load methods

    /// <summary>
    /// Save file to xml
    /// </summary>
    public void Save()
    {
        // Saved is stamped before serializing so the file holds the save time, and it is restored
        // if writing fails.
        var prevTime = this.Saved;
		this.Saved = DateTime.Now;
		try
        {
            var Xs = new XmlSerializer(typeof(Settings));

            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                Indent = true,
            };
            // append: false overwrites the whole file, and UTF8Encoding(false) writes no byte
            // order mark.
            using (TextWriter sw = new StreamWriter(FilePath, append: false, encoding: new UTF8Encoding(false)))
            using (var textWriter = XmlWriter.Create(sw, settings))
            {
                Xs.Serialize(textWriter, this);
            }
            Debug.LogFormat("<color=green>Saving settings file to <color=yellow>{0}</color></color>", FilePath);
        }
        catch (Exception xe)
        {
            this.Saved = prevTime;
            Debug.LogErrorFormat("Cant save settings file: {0}", xe);
        }
    }

	#endregion
	/// <summary>
	/// Private backing fields are not serialized, but their public properties are. Loading runs the
	/// setters, which raises the events on the new instance's empty default handlers.
	/// </summary>
	bool _nightMode = false;

    public bool NightModeEnabled
    {
        get
        {
            return _nightMode;
        }
        set
        {
            _nightMode = value;
            OnNightModeChanged();
        }
    }



    bool _music = true;

    public bool MusicEnabled
	{
		get
		{
			return _music;
		}
		set
		{
			_music = value;
		}
	}

	bool _sound = true;

	public bool SoundEnabled
	{
		get
		{
			return _sound;
		}
		set
		{
			_sound = value;
		}
	}

	public DateTime Saved;

    /// <summary>
    /// Starts at the enum's zero value until set.
    /// </summary>
    SettingsFontSize _fontSize;

    public SettingsFontSize FontSize
    {
        get
        {
            return _fontSize;
        }
        set
        {
            _fontSize = value;
            OnFontSizeModeChanged();
        }
    }

    /// <summary>
    /// Unknown until chosen, so the first launch takes the system language.
    /// </summary>
    public SystemLanguage Language = SystemLanguage.Unknown;
}
