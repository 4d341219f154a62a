#pragma warning disable CS9113 // Parameter is unread.
#nullable enable
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Styling;
namespace ZentaDex.Settings.UI.Views;
public partial class RelaysAlarmsTabView: global::Avalonia.Controls.UserControl
{
    private static readonly FuncDataTemplate<object> EnabledItemTemplate1 = CreateEnabledItemTemplate();

    private static readonly FuncDataTemplate<object> EnabledItemTemplate2 = CreateEnabledItemTemplate();

    private static readonly FuncDataTemplate<object> EnabledItemTemplate3 = CreateEnabledItemTemplate();

    private static FuncDataTemplate<object> CreateEnabledItemTemplate()
    {
        return new FuncDataTemplate<object>((item, nameScope) =>
        {
            var checkBox = new CheckBox();
            checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding("Enabled"));
            checkBox.Name = "CheckBoxEnabled";
            nameScope?.Register("CheckBoxEnabled", checkBox);
            checkBox.Bind(ContentControl.ContentProperty, new Binding("Name"));
            return checkBox;
        });
    }
}
