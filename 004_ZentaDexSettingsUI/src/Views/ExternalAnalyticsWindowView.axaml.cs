using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace ZentaDex.Settings.UI.Views
{
    public class ExternalAnalyticsWindowView : Vigil.Avalonia.Controls.VigilWindow
    {
        public ExternalAnalyticsWindowView()
        {
            InitializeComponent();

            EventTriggers.DoubleTapped += (object? s, TappedEventArgs e) =>
            {
                if (DataContext is ViewModels.ExternalAnalyticsWindowViewModel model)
                    model.EditSelectedRule();
            };
        }

        /// <summary>
        /// Initialize the UI.
        /// </summary>
        /// <param name="loadXaml">Flag indicating whether XAML should be loaded.</param>
        /// <param name="attachDevTools">Flag indicating whether developer tools should be attached.</param>
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);
            CheckBoxEnabled = this.FindControl<CheckBox>("CheckBoxEnabled");
            ComboBoxDeviceName = this.FindControl<ComboBox>("ComboBoxDeviceName");
            TextBoxDataURL = this.FindControl<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxDataURL");
            TextBoxIPAddress = this.FindControl<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxIPAddress");
            NumericUpDownHTTPPort = this.FindControl<NumericUpDown>("NumericUpDownHTTPPort");
            NumericUpDownHTTPSPort = this.FindControl<NumericUpDown>("NumericUpDownHTTPSPort");
            TextBoxUsername = this.FindControl<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxUsername");
            TextBoxPassword = this.FindControl<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxPassword");
            NumericUpDownDataChannel = this.FindControl<NumericUpDown>("NumericUpDownDataChannel");
            NumericUpDownFrameDelay = this.FindControl<NumericUpDown>("NumericUpDownFrameDelay");
            CheckBoxUseHTTPS = this.FindControl<CheckBox>("CheckBoxUseHTTPS");
            CheckBoxCollectCounters = this.FindControl<CheckBox>("CheckBoxCollectCounters");
            CheckBoxDisplayCounters = this.FindControl<CheckBox>("CheckBoxDisplayCounters");
            CheckBoxCollectStatistics = this.FindControl<CheckBox>("CheckBoxCollectStatistics");
            CheckBoxCollectedDataPrivate = this.FindControl<CheckBox>("CheckBoxCollectedDataPrivate");
            CheckBoxCollectObjects = this.FindControl<CheckBox>("CheckBoxCollectObjects");
            CheckBoxCollectObjectColors = this.FindControl<CheckBox>("CheckBoxCollectObjectColors");
            CheckBoxANPR = this.FindControl<CheckBox>("CheckBoxANPR");
            ButtonReload = this.FindControl<Button>("ButtonReload");
            ButtonAdd = this.FindControl<Button>("ButtonAdd");
            ButtonEdit = this.FindControl<Button>("ButtonEdit");
            ButtonDelete = this.FindControl<Button>("ButtonDelete");
            EventTriggers = this.FindControl<DataGrid>("EventTriggers");
            ButtonOK = this.FindControl<Button>("ButtonOK");
            ButtonCancel = this.FindControl<Button>("ButtonCancel");
        }

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxEnabled;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal ComboBox? ComboBoxDeviceName;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Vigil.Avalonia.Controls.VigilTextBox? TextBoxDataURL;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Vigil.Avalonia.Controls.VigilTextBox? TextBoxIPAddress;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal NumericUpDown? NumericUpDownHTTPPort;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal NumericUpDown? NumericUpDownHTTPSPort;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Vigil.Avalonia.Controls.VigilTextBox? TextBoxUsername;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Vigil.Avalonia.Controls.VigilTextBox? TextBoxPassword;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal NumericUpDown? NumericUpDownDataChannel;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal NumericUpDown? NumericUpDownFrameDelay;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxUseHTTPS;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxCollectCounters;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxDisplayCounters;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxCollectStatistics;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxCollectedDataPrivate;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxCollectObjects;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxCollectObjectColors;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal CheckBox? CheckBoxANPR;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Button? ButtonReload;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Button? ButtonAdd;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Button? ButtonEdit;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Button? ButtonDelete;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal DataGrid? EventTriggers;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Button? ButtonOK;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        internal Button? ButtonCancel;
    }
}
