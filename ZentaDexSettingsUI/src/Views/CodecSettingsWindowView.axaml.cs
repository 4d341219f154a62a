/*
 * Defines a VigilWindow whose only code is a constructor that builds the window's controls from
 * its paired AXAML markup.
 */
using System.Net.NetworkInformation;
using Vigil.Avalonia.Controls;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Net;
using Timer = System.Threading.Timer;
using Avalonia.Threading;

namespace ZentaDex.Settings.UI.Views
{
    /// <summary>
    /// 编解码器设置窗口
    /// </summary>
    public partial class CodecSettingsWindowView : VigilWindow
    {
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public CodecSettingsWindowView()
        {
            // Loads the AXAML layout; without this call the window opens empty.
            InitializeComponent();
        }
    }
}
