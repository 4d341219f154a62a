using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public class ScheduledStillShotsWindowView:VigilWindow
{
    public ScheduledStillShotsWindowView()
    {
        this.InitializeComponent();
    }
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent( bool loadXaml = true, bool attachDevTools = true )
    {
        if( loadXaml )
            AvaloniaXamlLoader.Load( this );
        INameScope? nameScope = this.FindNameScope();
        this.ButtonSelectAll = nameScope?.Find<Button>( "ButtonSelectAll" );
        this.ButtonSelectNone = nameScope?.Find<Button>( "ButtonSelectNone" );
        this.ListBoxCamera = nameScope?.Find<ListBox>( "ListBoxCamera" );
        this.ComboBoxImageSize = nameScope?.Find<ComboBox>( "ComboBoxImageSize" );
        this.RadioButtonRunDaily = nameScope?.Find<RadioButton>( "RadioButtonRunDaily" );
        this.RadioButtonRunWeekly = nameScope?.Find<RadioButton>( "RadioButtonRunWeekly" );
        this.RadioButtonRunInterval = nameScope?.Find<RadioButton>( "RadioButtonRunInterval" );
        this.NumericUpDownInterval = nameScope?.Find<NumericUpDown>( "NumericUpDownInterval" );
        this.ComboBoxDayOfWeek = nameScope?.Find<ComboBox>( "ComboBoxDayOfWeek" );
        this.CheckBoxEmailEnabled = nameScope?.Find<CheckBox>( "CheckBoxEmailEnabled" );
        this.ButtonEmailSettings = nameScope?.Find<Button>( "ButtonEmailSettings" );
        this.CheckBoxFTPEnabled = nameScope?.Find<CheckBox>( "CheckBoxFTPEnabled" );
        this.ButtonFTPSettings = nameScope?.Find<Button>( "ButtonFTPSettings" );
        this.ButtonOK = nameScope?.Find<Button>( "ButtonOK" );
        this.ButtonCancel = nameScope?.Find<Button>( "ButtonCancel" );
    }
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal Button? ButtonSelectAll;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal Button? ButtonSelectNone;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal ListBox? ListBoxCamera;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal ComboBox? ComboBoxImageSize;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal RadioButton? RadioButtonRunDaily;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal RadioButton? RadioButtonRunWeekly;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal RadioButton? RadioButtonRunInterval;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal NumericUpDown? NumericUpDownInterval;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal ComboBox? ComboBoxDayOfWeek;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal CheckBox? CheckBoxEmailEnabled;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal Button? ButtonEmailSettings;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal CheckBox? CheckBoxFTPEnabled;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal Button? ButtonFTPSettings;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal Button? ButtonOK;
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal Button? ButtonCancel;
}
