/*
 * Maps a cloned VCABIASettings, whose options are strings holding "1" or "0", onto boolean
 * properties for check boxes. Each getter treats only "1" as true, and each setter writes "1" or
 * "0" and raises a change notification for its own property. The three stream options instead
 * share the single streamid field. OnOK sets OK and closes, while OnCancel only closes.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class VCABIASettingsWindowViewModel : ViewModelBase
{
    public VCABIASettings Settings { get; private set; }

    public VCABIASettingsWindowViewModel(VCABIASettings settings)
    {
        Settings = settings.Clone();
    }

    public bool Activation
    {
        // Any stored value other than "1", null included, reads as unticked; the setter normalises
        // it to "1" or "0".
        get => Settings.BIAenable == "1";
        set
        {
            Settings.BIAenable = value ? "1" : "0";
            // Raised explicitly because the value lives in Settings, with no backing field for
            // RaiseAndSetIfChanged.
            RefreshUI(nameof(Activation));
        }
    }

    /// <summary>
    /// The three stream options share one streamid field, where "0", "1" and "2" select a stream.
    /// Unticking the selected one sets "-1", which matches none of the three.
    /// </summary>
    public bool MainStream {
        get => Settings.streamid == "0";
        set
        {
            // Unticking writes "-1" only when this option owns the field, so the order
            // of bound updates does not decide the final value.
            Settings.streamid = value ? "0" : (Settings.streamid == "0" ? "-1" : Settings.streamid);
            RefreshUI(nameof(MainStream));
        }
    }

    public bool SubStream {
        get => Settings.streamid == "1";
        set
        {
            // Same owner check as MainStream, for the value "1".
            Settings.streamid = value ? "1" : (Settings.streamid == "1" ? "-1" : Settings.streamid);
            RefreshUI(nameof(SubStream));
        }
    }

    public bool ThirdStream
    {
        get => Settings.streamid == "2";
        set
        {
            // Same owner check as MainStream, for the value "2".
            Settings.streamid = value ? "2" : (Settings.streamid == "2" ? "-1" : Settings.streamid);
            RefreshUI(nameof(ThirdStream));
        }
    }

    public bool DisplayZones
    {
        get => Settings.zones == "1";
        set
        {
            Settings.zones = value ? "1" : "0";
            RefreshUI(nameof(DisplayZones));
        }
    }

    public bool DisplayObjects
    {
        get => Settings.objects == "1";
        set
        {
            Settings.objects = value ? "1" : "0";
            RefreshUI(nameof(DisplayObjects));
        }
    }

    public bool ObjectID
    {
        get => Settings.obj_id == "1";
        set
        {
            Settings.obj_id = value ? "1" : "0";
            RefreshUI(nameof(ObjectID));
        }
    }

    public bool ObjectClass
    {
        get => Settings.dl_class == "1";
        set
        {
            Settings.dl_class = value ? "1" : "0";
            RefreshUI(nameof(ObjectClass));
        }
    }

    public bool ObjectDwellTime
    {
        get => Settings.dwell_time == "1";
        set
        {
            Settings.dwell_time = value ? "1" : "0";
            RefreshUI(nameof(ObjectDwellTime));
        }
    }

    public bool ObjectColor
    {
        get => Settings.color_signature == "1";
        set
        {
            Settings.color_signature = value ? "1" : "0";
            RefreshUI(nameof(ObjectColor));
        }
    }

    public bool InternalState
    {
        // InternalState reads and writes the all_object_detected field.
        get => Settings.all_object_detected == "1";
        set
        {
            Settings.all_object_detected = value ? "1" : "0";
            RefreshUI(nameof(InternalState));
        }
    }

    public bool AlarmedObjectsOnly
    {
        get => Settings.alarmed_only == "1";
        set
        {
            Settings.alarmed_only = value ? "1" : "0";
            RefreshUI(nameof(AlarmedObjectsOnly));
        }
    }

    public bool DisplayEventMessage
    {
        get => Settings.evt_msg == "1";
        set
        {
            Settings.evt_msg = value ? "1" : "0";
            RefreshUI(nameof(DisplayEventMessage));
        }
    }

    public bool DisplaySystemMessage
    {
        get => Settings.sys_msg == "1";
        set
        {
            Settings.sys_msg = value ? "1" : "0";
            RefreshUI(nameof(DisplaySystemMessage));
        }
    }

    public bool DisplayLineCounter
    {
        get => Settings.line_counters == "1";
        set
        {
            Settings.line_counters = value ? "1" : "0";
            RefreshUI(nameof(DisplayLineCounter));
        }
    }

    public bool DisplayCounter
    {
        get => Settings.counters == "1";
        set
        {
            Settings.counters = value ? "1" : "0";
            RefreshUI(nameof(DisplayCounter));
        }
    }

    public void OnOK()
    {
        OK = true;
        Close();
    }

    public void OnCancel()
    {
        Close();
    }
}
