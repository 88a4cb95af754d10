using System;
using System.Windows;

namespace QMixWPF
{
    public partial class MainWindow : Window, System.Windows.Markup.IComponentConnector
    {
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((MainWindow)(target)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnWindowSizeChanged);
            ((MainWindow)(target)).Closed += new System.EventHandler(this.OnClose);
                return;
            case 2:
            this.ClientArea = ((System.Windows.Controls.DockPanel)(target));
                return;
            case 3:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnFileNew);
                return;
            case 4:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnFileOpen);
                return;
            case 5:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnFileSave);
                return;
            case 6:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnFileSaveAs);
                return;
            case 7:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnShutdown);
                return;
            case 8:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnShowBGMListDlg);
                return;
            case 9:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetting);
                return;
            case 10:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSoundDriver);
                return;
            case 11:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnWaveFormat);
                return;
            case 12:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnMidiSet);
                return;
            case 13:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnHelp);
                return;
            case 14:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnHint);
                return;
            case 15:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnTutorial);
                return;
            case 16:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnShowVersion);
                return;
            case 17:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnFileNew);
                return;
            case 18:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnFileOpen);
                return;
            case 19:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnFileSave);
                return;
            case 20:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnChDataToSheet);
                return;
            case 21:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnShowBGMListDlg);
                return;
            case 22:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnHelp);
                return;
            case 23:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnHint);
                return;
            case 24:
            this.AutoRunTimeTextBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 25:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnAutoRunRun);
                return;
            case 26:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnAutoRunStop);
                return;
            case 27:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnAutoRunZeroReset);
                return;
            case 28:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnAutoRunQListTimeSet);
                return;
            case 29:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnMidiSet);
                return;
            case 30:
            this.StatusItem1 = ((System.Windows.Controls.Primitives.StatusBarItem)(target));
                return;
            case 31:
            this.StatusItem2 = ((System.Windows.Controls.Primitives.StatusBarItem)(target));
                return;
            case 32:
            this.DecodeProgressBar = ((System.Windows.Controls.ProgressBar)(target));
                return;
            case 33:
            ((System.Windows.Controls.ScrollViewer)(target)).PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.OnMouseWheel);
            ((System.Windows.Controls.ScrollViewer)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 34:
            this.MainArea = ((System.Windows.Controls.Grid)(target));
            this.MainArea.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.ChMouseWheel);
            this.MainArea.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 35:
            ((System.Windows.Controls.Grid)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 36:
            this.Ch1Area = ((System.Windows.Controls.Grid)(target));
            this.Ch1Area.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.ChMouseWheel);
            this.Ch1Area.Drop += new System.Windows.DragEventHandler(this.OnDropFile);
            this.Ch1Area.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 37:
            this.Ch1Select = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                return;
            case 38:
            this.Ch1OutputM = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch1OutputM.Checked += new System.Windows.RoutedEventHandler(this.OnOutputM);
            this.Ch1OutputM.Click += new System.Windows.RoutedEventHandler(this.OnClickOutM);
                return;
            case 39:
            this.Ch1OutputG1 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch1OutputG1.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG1);
            this.Ch1OutputG1.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG1);
                return;
            case 40:
            this.Ch1OutputG2 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch1OutputG2.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG2);
            this.Ch1OutputG2.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG2);
                return;
            case 41:
            this.Ch1OutputX = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch1OutputX.Checked += new System.Windows.RoutedEventHandler(this.OnOutputX);
            this.Ch1OutputX.Click += new System.Windows.RoutedEventHandler(this.OnClickOutX);
                return;
            case 42:
            this.Ch1OutputY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch1OutputY.Checked += new System.Windows.RoutedEventHandler(this.OnOutputY);
            this.Ch1OutputY.Click += new System.Windows.RoutedEventHandler(this.OnClickOutY);
                return;
            case 43:
            this.Ch1Gauge = ((System.Windows.Controls.Slider)(target));
            this.Ch1Gauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.Ch1Gauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 44:
            this.Ch1DispGauge = ((System.Windows.Controls.TextBox)(target));
                return;
            case 45:
            this.Ch1PlayBack = ((System.Windows.Controls.Button)(target));
                return;
            case 46:
            this.Ch1Play = ((System.Windows.Controls.Button)(target));
            this.Ch1Play.Click += new System.Windows.RoutedEventHandler(this.PlayStart);
                return;
            case 47:
            this.Ch1PauseBack = ((System.Windows.Controls.Button)(target));
                return;
            case 48:
            this.Ch1Pause = ((System.Windows.Controls.Button)(target));
            this.Ch1Pause.Click += new System.Windows.RoutedEventHandler(this.Pause);
                return;
            case 49:
            this.Ch1Stop = ((System.Windows.Controls.Button)(target));
            this.Ch1Stop.Click += new System.Windows.RoutedEventHandler(this.Stop);
                return;
            case 50:
            this.Ch1FOut = ((System.Windows.Controls.Button)(target));
            this.Ch1FOut.Click += new System.Windows.RoutedEventHandler(this.Fout);
                return;
            case 51:
            this.Ch1Next = ((System.Windows.Controls.Button)(target));
            this.Ch1Next.Click += new System.Windows.RoutedEventHandler(this.Next);
                return;
            case 52:
            this.Ch2Area = ((System.Windows.Controls.Grid)(target));
            this.Ch2Area.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.ChMouseWheel);
            this.Ch2Area.Drop += new System.Windows.DragEventHandler(this.OnDropFile);
            this.Ch2Area.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 53:
            this.Ch2Select = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                return;
            case 54:
            this.Ch2OutputM = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch2OutputM.Checked += new System.Windows.RoutedEventHandler(this.OnOutputM);
            this.Ch2OutputM.Click += new System.Windows.RoutedEventHandler(this.OnClickOutM);
                return;
            case 55:
            this.Ch2OutputG1 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch2OutputG1.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG1);
            this.Ch2OutputG1.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG1);
                return;
            case 56:
            this.Ch2OutputG2 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch2OutputG2.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG2);
            this.Ch2OutputG2.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG2);
                return;
            case 57:
            this.Ch2OutputX = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch2OutputX.Checked += new System.Windows.RoutedEventHandler(this.OnOutputX);
            this.Ch2OutputX.Click += new System.Windows.RoutedEventHandler(this.OnClickOutX);
                return;
            case 58:
            this.Ch2OutputY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch2OutputY.Checked += new System.Windows.RoutedEventHandler(this.OnOutputY);
            this.Ch2OutputY.Click += new System.Windows.RoutedEventHandler(this.OnClickOutY);
                return;
            case 59:
            this.Ch2Gauge = ((System.Windows.Controls.Slider)(target));
            this.Ch2Gauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.Ch2Gauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 60:
            this.Ch2DispGauge = ((System.Windows.Controls.TextBox)(target));
                return;
            case 61:
            this.Ch2PlayBack = ((System.Windows.Controls.Button)(target));
                return;
            case 62:
            this.Ch2Play = ((System.Windows.Controls.Button)(target));
            this.Ch2Play.Click += new System.Windows.RoutedEventHandler(this.PlayStart);
                return;
            case 63:
            this.Ch2PauseBack = ((System.Windows.Controls.Button)(target));
                return;
            case 64:
            this.Ch2Pause = ((System.Windows.Controls.Button)(target));
            this.Ch2Pause.Click += new System.Windows.RoutedEventHandler(this.Pause);
                return;
            case 65:
            this.Ch2Stop = ((System.Windows.Controls.Button)(target));
            this.Ch2Stop.Click += new System.Windows.RoutedEventHandler(this.Stop);
                return;
            case 66:
            this.Ch2FOut = ((System.Windows.Controls.Button)(target));
            this.Ch2FOut.Click += new System.Windows.RoutedEventHandler(this.Fout);
                return;
            case 67:
            this.Ch2Next = ((System.Windows.Controls.Button)(target));
            this.Ch2Next.Click += new System.Windows.RoutedEventHandler(this.Next);
                return;
            case 68:
            this.Ch3Area = ((System.Windows.Controls.Grid)(target));
            this.Ch3Area.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.ChMouseWheel);
            this.Ch3Area.Drop += new System.Windows.DragEventHandler(this.OnDropFile);
            this.Ch3Area.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 69:
            this.Ch3Select = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                return;
            case 70:
            this.Ch3OutputM = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch3OutputM.Checked += new System.Windows.RoutedEventHandler(this.OnOutputM);
            this.Ch3OutputM.Click += new System.Windows.RoutedEventHandler(this.OnClickOutM);
                return;
            case 71:
            this.Ch3OutputG1 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch3OutputG1.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG1);
            this.Ch3OutputG1.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG1);
                return;
            case 72:
            this.Ch3OutputG2 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch3OutputG2.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG2);
            this.Ch3OutputG2.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG2);
                return;
            case 73:
            this.Ch3OutputX = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch3OutputX.Checked += new System.Windows.RoutedEventHandler(this.OnOutputX);
            this.Ch3OutputX.Click += new System.Windows.RoutedEventHandler(this.OnClickOutX);
                return;
            case 74:
            this.Ch3OutputY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch3OutputY.Checked += new System.Windows.RoutedEventHandler(this.OnOutputY);
            this.Ch3OutputY.Click += new System.Windows.RoutedEventHandler(this.OnClickOutY);
                return;
            case 75:
            this.Ch3Gauge = ((System.Windows.Controls.Slider)(target));
            this.Ch3Gauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.Ch3Gauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 76:
            this.Ch3DispGauge = ((System.Windows.Controls.TextBox)(target));
                return;
            case 77:
            this.Ch3PlayBack = ((System.Windows.Controls.Button)(target));
                return;
            case 78:
            this.Ch3Play = ((System.Windows.Controls.Button)(target));
            this.Ch3Play.Click += new System.Windows.RoutedEventHandler(this.PlayStart);
                return;
            case 79:
            this.Ch3PauseBack = ((System.Windows.Controls.Button)(target));
                return;
            case 80:
            this.Ch3Pause = ((System.Windows.Controls.Button)(target));
            this.Ch3Pause.Click += new System.Windows.RoutedEventHandler(this.Pause);
                return;
            case 81:
            this.Ch3Stop = ((System.Windows.Controls.Button)(target));
            this.Ch3Stop.Click += new System.Windows.RoutedEventHandler(this.Stop);
                return;
            case 82:
            this.Ch3FOut = ((System.Windows.Controls.Button)(target));
            this.Ch3FOut.Click += new System.Windows.RoutedEventHandler(this.Fout);
                return;
            case 83:
            this.Ch3Next = ((System.Windows.Controls.Button)(target));
            this.Ch3Next.Click += new System.Windows.RoutedEventHandler(this.Next);
                return;
            case 84:
            this.Ch4Area = ((System.Windows.Controls.Grid)(target));
            this.Ch4Area.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.ChMouseWheel);
            this.Ch4Area.Drop += new System.Windows.DragEventHandler(this.OnDropFile);
            this.Ch4Area.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 85:
            this.Ch4Select = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                return;
            case 86:
            this.Ch4OutputM = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch4OutputM.Checked += new System.Windows.RoutedEventHandler(this.OnOutputM);
            this.Ch4OutputM.Click += new System.Windows.RoutedEventHandler(this.OnClickOutM);
                return;
            case 87:
            this.Ch4OutputG1 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch4OutputG1.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG1);
            this.Ch4OutputG1.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG1);
                return;
            case 88:
            this.Ch4OutputG2 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch4OutputG2.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG2);
            this.Ch4OutputG2.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG2);
                return;
            case 89:
            this.Ch4OutputX = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch4OutputX.Checked += new System.Windows.RoutedEventHandler(this.OnOutputX);
            this.Ch4OutputX.Click += new System.Windows.RoutedEventHandler(this.OnClickOutX);
                return;
            case 90:
            this.Ch4OutputY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch4OutputY.Checked += new System.Windows.RoutedEventHandler(this.OnOutputY);
            this.Ch4OutputY.Click += new System.Windows.RoutedEventHandler(this.OnClickOutY);
                return;
            case 91:
            this.Ch4Gauge = ((System.Windows.Controls.Slider)(target));
            this.Ch4Gauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.Ch4Gauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 92:
            this.Ch4DispGauge = ((System.Windows.Controls.TextBox)(target));
                return;
            case 93:
            this.Ch4PlayBack = ((System.Windows.Controls.Button)(target));
                return;
            case 94:
            this.Ch4Play = ((System.Windows.Controls.Button)(target));
            this.Ch4Play.Click += new System.Windows.RoutedEventHandler(this.PlayStart);
                return;
            case 95:
            this.Ch4PauseBack = ((System.Windows.Controls.Button)(target));
                return;
            case 96:
            this.Ch4Pause = ((System.Windows.Controls.Button)(target));
            this.Ch4Pause.Click += new System.Windows.RoutedEventHandler(this.Pause);
                return;
            case 97:
            this.Ch4Stop = ((System.Windows.Controls.Button)(target));
            this.Ch4Stop.Click += new System.Windows.RoutedEventHandler(this.Stop);
                return;
            case 98:
            this.Ch4FOut = ((System.Windows.Controls.Button)(target));
            this.Ch4FOut.Click += new System.Windows.RoutedEventHandler(this.Fout);
                return;
            case 99:
            this.Ch4Next = ((System.Windows.Controls.Button)(target));
            this.Ch4Next.Click += new System.Windows.RoutedEventHandler(this.Next);
                return;
            case 100:
            this.Ch5Area = ((System.Windows.Controls.Grid)(target));
            this.Ch5Area.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.ChMouseWheel);
            this.Ch5Area.Drop += new System.Windows.DragEventHandler(this.OnDropFile);
            this.Ch5Area.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 101:
            this.Ch5Select = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                return;
            case 102:
            this.Ch5OutputM = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch5OutputM.Checked += new System.Windows.RoutedEventHandler(this.OnOutputM);
            this.Ch5OutputM.Click += new System.Windows.RoutedEventHandler(this.OnClickOutM);
                return;
            case 103:
            this.Ch5OutputG1 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch5OutputG1.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG1);
            this.Ch5OutputG1.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG1);
                return;
            case 104:
            this.Ch5OutputG2 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch5OutputG2.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG2);
            this.Ch5OutputG2.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG2);
                return;
            case 105:
            this.Ch5OutputX = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch5OutputX.Checked += new System.Windows.RoutedEventHandler(this.OnOutputX);
            this.Ch5OutputX.Click += new System.Windows.RoutedEventHandler(this.OnClickOutX);
                return;
            case 106:
            this.Ch5OutputY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch5OutputY.Checked += new System.Windows.RoutedEventHandler(this.OnOutputY);
            this.Ch5OutputY.Click += new System.Windows.RoutedEventHandler(this.OnClickOutY);
                return;
            case 107:
            this.Ch5Gauge = ((System.Windows.Controls.Slider)(target));
            this.Ch5Gauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.Ch5Gauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 108:
            this.Ch5DispGauge = ((System.Windows.Controls.TextBox)(target));
                return;
            case 109:
            this.Ch5PlayBack = ((System.Windows.Controls.Button)(target));
                return;
            case 110:
            this.Ch5Play = ((System.Windows.Controls.Button)(target));
            this.Ch5Play.Click += new System.Windows.RoutedEventHandler(this.PlayStart);
                return;
            case 111:
            this.Ch5PauseBack = ((System.Windows.Controls.Button)(target));
                return;
            case 112:
            this.Ch5Pause = ((System.Windows.Controls.Button)(target));
            this.Ch5Pause.Click += new System.Windows.RoutedEventHandler(this.Pause);
                return;
            case 113:
            this.Ch5Stop = ((System.Windows.Controls.Button)(target));
            this.Ch5Stop.Click += new System.Windows.RoutedEventHandler(this.Stop);
                return;
            case 114:
            this.Ch5FOut = ((System.Windows.Controls.Button)(target));
            this.Ch5FOut.Click += new System.Windows.RoutedEventHandler(this.Fout);
                return;
            case 115:
            this.Ch5Next = ((System.Windows.Controls.Button)(target));
            this.Ch5Next.Click += new System.Windows.RoutedEventHandler(this.Next);
                return;
            case 116:
            this.Ch6Area = ((System.Windows.Controls.Grid)(target));
            this.Ch6Area.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.ChMouseWheel);
            this.Ch6Area.Drop += new System.Windows.DragEventHandler(this.OnDropFile);
            this.Ch6Area.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 117:
            this.Ch6Select = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                return;
            case 118:
            this.Ch6OutputM = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch6OutputM.Checked += new System.Windows.RoutedEventHandler(this.OnOutputM);
            this.Ch6OutputM.Click += new System.Windows.RoutedEventHandler(this.OnClickOutM);
                return;
            case 119:
            this.Ch6OutputG1 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch6OutputG1.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG1);
            this.Ch6OutputG1.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG1);
                return;
            case 120:
            this.Ch6OutputG2 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch6OutputG2.Checked += new System.Windows.RoutedEventHandler(this.OnOutputG2);
            this.Ch6OutputG2.Click += new System.Windows.RoutedEventHandler(this.OnClickOutG2);
                return;
            case 121:
            this.Ch6OutputX = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch6OutputX.Checked += new System.Windows.RoutedEventHandler(this.OnOutputX);
            this.Ch6OutputX.Click += new System.Windows.RoutedEventHandler(this.OnClickOutX);
                return;
            case 122:
            this.Ch6OutputY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.Ch6OutputY.Checked += new System.Windows.RoutedEventHandler(this.OnOutputY);
            this.Ch6OutputY.Click += new System.Windows.RoutedEventHandler(this.OnClickOutY);
                return;
            case 123:
            this.Ch6Gauge = ((System.Windows.Controls.Slider)(target));
            this.Ch6Gauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.Ch6Gauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 124:
            this.Ch6DispGauge = ((System.Windows.Controls.TextBox)(target));
                return;
            case 125:
            this.Ch6PlayBack = ((System.Windows.Controls.Button)(target));
                return;
            case 126:
            this.Ch6Play = ((System.Windows.Controls.Button)(target));
            this.Ch6Play.Click += new System.Windows.RoutedEventHandler(this.PlayStart);
                return;
            case 127:
            this.Ch6PauseBack = ((System.Windows.Controls.Button)(target));
                return;
            case 128:
            this.Ch6Pause = ((System.Windows.Controls.Button)(target));
            this.Ch6Pause.Click += new System.Windows.RoutedEventHandler(this.Pause);
                return;
            case 129:
            this.Ch6Stop = ((System.Windows.Controls.Button)(target));
            this.Ch6Stop.Click += new System.Windows.RoutedEventHandler(this.Stop);
                return;
            case 130:
            this.Ch6FOut = ((System.Windows.Controls.Button)(target));
            this.Ch6FOut.Click += new System.Windows.RoutedEventHandler(this.Fout);
                return;
            case 131:
            this.Ch6Next = ((System.Windows.Controls.Button)(target));
            this.Ch6Next.Click += new System.Windows.RoutedEventHandler(this.Next);
                return;
            case 132:
            ((System.Windows.Controls.Grid)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 133:
            ((System.Windows.Controls.Grid)(target)).MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.ChMouseWheel);
                return;
            case 134:
            this.G1OutputM = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.G1OutputM.Checked += new System.Windows.RoutedEventHandler(this.OnOutputM);
            this.G1OutputM.Click += new System.Windows.RoutedEventHandler(this.OnClickOutM);
                return;
            case 135:
            this.G1OutputG1 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.G1OutputG1.Checked += new System.Windows.RoutedEventHandler(this.OnOutput);
            this.G1OutputG1.Click += new System.Windows.RoutedEventHandler(this.OnClickOutput);
                return;
            case 136:
            this.G1OutputX = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.G1OutputX.Checked += new System.Windows.RoutedEventHandler(this.OnOutputX);
            this.G1OutputX.Click += new System.Windows.RoutedEventHandler(this.OnClickOutX);
                return;
            case 137:
            this.G1OutputY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.G1OutputY.Checked += new System.Windows.RoutedEventHandler(this.OnOutputY);
            this.G1OutputY.Click += new System.Windows.RoutedEventHandler(this.OnClickOutY);
                return;
            case 138:
            this.G1Gauge = ((System.Windows.Controls.Slider)(target));
            this.G1Gauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.G1Gauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 139:
            this.G2OutputM = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.G2OutputM.Checked += new System.Windows.RoutedEventHandler(this.OnOutputM);
            this.G2OutputM.Click += new System.Windows.RoutedEventHandler(this.OnClickOutM);
                return;
            case 140:
            this.G2OutputG2 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.G2OutputG2.Checked += new System.Windows.RoutedEventHandler(this.OnOutput);
            this.G2OutputG2.Click += new System.Windows.RoutedEventHandler(this.OnClickOutput);
                return;
            case 141:
            this.G2OutputX = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.G2OutputX.Checked += new System.Windows.RoutedEventHandler(this.OnOutputX);
            this.G2OutputX.Click += new System.Windows.RoutedEventHandler(this.OnClickOutX);
                return;
            case 142:
            this.G2OutputY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.G2OutputY.Checked += new System.Windows.RoutedEventHandler(this.OnOutputY);
            this.G2OutputY.Click += new System.Windows.RoutedEventHandler(this.OnClickOutY);
                return;
            case 143:
            this.G2Gauge = ((System.Windows.Controls.Slider)(target));
            this.G2Gauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.G2Gauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 144:
            this.MOutput = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.MOutput.Click += new System.Windows.RoutedEventHandler(this.OnOutput);
                return;
            case 145:
            this.MGauge = ((System.Windows.Controls.Slider)(target));
            this.MGauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
            this.MGauge.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnChGaugeThumbDrag));
                return;
            case 146:
            this.Meter = ((System.Windows.Controls.Image)(target));
                return;
            case 147:
            this.XYGauge = ((System.Windows.Controls.Slider)(target));
            this.XYGauge.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.ChGauge);
                return;
            case 148:
            this.CurrentQ = ((System.Windows.Controls.TextBox)(target));
                return;
            case 149:
            this.NextQ = ((System.Windows.Controls.TextBox)(target));
                return;
            case 150:
            this.CallQ = ((System.Windows.Controls.Button)(target));
            this.CallQ.Click += new System.Windows.RoutedEventHandler(this.OnCallQ);
                return;
            case 151:
            this.CallPreQ = ((System.Windows.Controls.Button)(target));
            this.CallPreQ.Click += new System.Windows.RoutedEventHandler(this.OnCallPreQ);
                return;
            case 152:
            this.CallNextQ = ((System.Windows.Controls.Button)(target));
            this.CallNextQ.Click += new System.Windows.RoutedEventHandler(this.OnCallNextQ);
                return;
            case 153:
            this.QStart = ((System.Windows.Controls.Button)(target));
            this.QStart.Click += new System.Windows.RoutedEventHandler(this.OnQStart);
                return;
            case 154:
            this.StopAll = ((System.Windows.Controls.Button)(target));
            this.StopAll.Click += new System.Windows.RoutedEventHandler(this.OnStopAll);
                return;
            case 155:
            ((System.Windows.Controls.Grid)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
                return;
            case 156:
            this.CH1QNo = ((System.Windows.Controls.TextBox)(target));
                return;
            case 157:
            this.CH1Title = ((System.Windows.Controls.TextBox)(target));
                return;
            case 158:
            this.CH1File = ((System.Windows.Controls.TextBox)(target));
                return;
            case 159:
            this.CH1Description = ((System.Windows.Controls.TextBox)(target));
                return;
            case 160:
            this.CH1Preset = ((System.Windows.Controls.TextBox)(target));
                return;
            case 161:
            this.CH1Pan = ((System.Windows.Controls.TextBox)(target));
                return;
            case 162:
            this.CH1Fin = ((System.Windows.Controls.TextBox)(target));
                return;
            case 163:
            this.CH1Fout = ((System.Windows.Controls.TextBox)(target));
                return;
            case 164:
            this.CH1ReNew = ((System.Windows.Controls.Button)(target));
            this.CH1ReNew.Click += new System.Windows.RoutedEventHandler(this.OnReNew);
                return;
            case 165:
            this.CH2QNo = ((System.Windows.Controls.TextBox)(target));
                return;
            case 166:
            this.CH2Title = ((System.Windows.Controls.TextBox)(target));
                return;
            case 167:
            this.CH2File = ((System.Windows.Controls.TextBox)(target));
                return;
            case 168:
            this.CH2Description = ((System.Windows.Controls.TextBox)(target));
                return;
            case 169:
            this.CH2Preset = ((System.Windows.Controls.TextBox)(target));
                return;
            case 170:
            this.CH2Pan = ((System.Windows.Controls.TextBox)(target));
                return;
            case 171:
            this.CH2Fin = ((System.Windows.Controls.TextBox)(target));
                return;
            case 172:
            this.CH2Fout = ((System.Windows.Controls.TextBox)(target));
                return;
            case 173:
            this.CH2ReNew = ((System.Windows.Controls.Button)(target));
            this.CH2ReNew.Click += new System.Windows.RoutedEventHandler(this.OnReNew);
                return;
            case 174:
            this.CH3QNo = ((System.Windows.Controls.TextBox)(target));
                return;
            case 175:
            this.CH3Title = ((System.Windows.Controls.TextBox)(target));
                return;
            case 176:
            this.CH3File = ((System.Windows.Controls.TextBox)(target));
                return;
            case 177:
            this.CH3Description = ((System.Windows.Controls.TextBox)(target));
                return;
            case 178:
            this.CH3Preset = ((System.Windows.Controls.TextBox)(target));
                return;
            case 179:
            this.CH3Pan = ((System.Windows.Controls.TextBox)(target));
                return;
            case 180:
            this.CH3Fin = ((System.Windows.Controls.TextBox)(target));
                return;
            case 181:
            this.CH3Fout = ((System.Windows.Controls.TextBox)(target));
                return;
            case 182:
            this.CH3ReNew = ((System.Windows.Controls.Button)(target));
            this.CH3ReNew.Click += new System.Windows.RoutedEventHandler(this.OnReNew);
                return;
            case 183:
            this.CH4QNo = ((System.Windows.Controls.TextBox)(target));
                return;
            case 184:
            this.CH4Title = ((System.Windows.Controls.TextBox)(target));
                return;
            case 185:
            this.CH4File = ((System.Windows.Controls.TextBox)(target));
                return;
            case 186:
            this.CH4Description = ((System.Windows.Controls.TextBox)(target));
                return;
            case 187:
            this.CH4Preset = ((System.Windows.Controls.TextBox)(target));
                return;
            case 188:
            this.CH4Pan = ((System.Windows.Controls.TextBox)(target));
                return;
            case 189:
            this.CH4Fin = ((System.Windows.Controls.TextBox)(target));
                return;
            case 190:
            this.CH4Fout = ((System.Windows.Controls.TextBox)(target));
                return;
            case 191:
            this.CH4ReNew = ((System.Windows.Controls.Button)(target));
            this.CH4ReNew.Click += new System.Windows.RoutedEventHandler(this.OnReNew);
                return;
            case 192:
            this.CH5QNo = ((System.Windows.Controls.TextBox)(target));
                return;
            case 193:
            this.CH5Title = ((System.Windows.Controls.TextBox)(target));
                return;
            case 194:
            this.CH5File = ((System.Windows.Controls.TextBox)(target));
                return;
            case 195:
            this.CH5Description = ((System.Windows.Controls.TextBox)(target));
                return;
            case 196:
            this.CH5Preset = ((System.Windows.Controls.TextBox)(target));
                return;
            case 197:
            this.CH5Pan = ((System.Windows.Controls.TextBox)(target));
                return;
            case 198:
            this.CH5Fin = ((System.Windows.Controls.TextBox)(target));
                return;
            case 199:
            this.CH5Fout = ((System.Windows.Controls.TextBox)(target));
                return;
            case 200:
            this.CH5ReNew = ((System.Windows.Controls.Button)(target));
            this.CH5ReNew.Click += new System.Windows.RoutedEventHandler(this.OnReNew);
                return;
            case 201:
            this.CH6QNo = ((System.Windows.Controls.TextBox)(target));
                return;
            case 202:
            this.CH6Title = ((System.Windows.Controls.TextBox)(target));
                return;
            case 203:
            this.CH6File = ((System.Windows.Controls.TextBox)(target));
                return;
            case 204:
            this.CH6Description = ((System.Windows.Controls.TextBox)(target));
                return;
            case 205:
            this.CH6Preset = ((System.Windows.Controls.TextBox)(target));
                return;
            case 206:
            this.CH6Pan = ((System.Windows.Controls.TextBox)(target));
                return;
            case 207:
            this.CH6Fin = ((System.Windows.Controls.TextBox)(target));
                return;
            case 208:
            this.CH6Fout = ((System.Windows.Controls.TextBox)(target));
                return;
            case 209:
            this.CH6ReNew = ((System.Windows.Controls.Button)(target));
            this.CH6ReNew.Click += new System.Windows.RoutedEventHandler(this.OnReNew);
                return;
            case 210:
            this._PrgoressDockingManager = ((Xceed.Wpf.AvalonDock.DockingManager)(target));
                return;
            case 211:
            this._ProgressWindow = ((Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable)(target));
                return;
            case 212:
            this.CH1_Time = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 213:
            this.CH1_Slider = ((System.Windows.Controls.Slider)(target));
            this.CH1_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnStartThumbDrag));
            this.CH1_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.OnCompletedThumbDrag));
                return;
            case 214:
            this.CH1_RemainTime = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 215:
            this.CH2_Time = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 216:
            this.CH2_Slider = ((System.Windows.Controls.Slider)(target));
            this.CH2_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnStartThumbDrag));
            this.CH2_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.OnCompletedThumbDrag));
                return;
            case 217:
            this.CH2_RemainTime = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 218:
            this.CH3_Time = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 219:
            this.CH3_Slider = ((System.Windows.Controls.Slider)(target));
            this.CH3_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnStartThumbDrag));
            this.CH3_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.OnCompletedThumbDrag));
                return;
            case 220:
            this.CH3_RemainTime = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 221:
            this.CH4_Time = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 222:
            this.CH4_Slider = ((System.Windows.Controls.Slider)(target));
            this.CH4_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnStartThumbDrag));
            this.CH4_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.OnCompletedThumbDrag));
                return;
            case 223:
            this.CH4_RemainTime = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 224:
            this.CH5_Time = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 225:
            this.CH5_Slider = ((System.Windows.Controls.Slider)(target));
            this.CH5_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnStartThumbDrag));
            this.CH5_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.OnCompletedThumbDrag));
                return;
            case 226:
            this.CH5_RemainTime = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 227:
            this.CH6_Time = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 228:
            this.CH6_Slider = ((System.Windows.Controls.Slider)(target));
            this.CH6_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.OnStartThumbDrag));
            this.CH6_Slider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.OnCompletedThumbDrag));
                return;
            case 229:
            this.CH6_RemainTime = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 230:
            this._QSheetDockingManager = ((Xceed.Wpf.AvalonDock.DockingManager)(target));
            ((System.Windows.FrameworkElement)(this._QSheetDockingManager)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnQSheetDockSizeChanged);
            ((System.Windows.UIElement)(this._QSheetDockingManager)).MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnQSheetMenu);
                return;
            case 231:
            this._QSheetWindow = ((Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable)(target));
            ((Xceed.Wpf.AvalonDock.Layout.LayoutElement)(this._QSheetWindow)).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnPropertyChanged);
                return;
            case 232:
            this.QSheetStackWindow = ((System.Windows.Controls.StackPanel)(target));
            this.QSheetStackWindow.Drop += new System.Windows.DragEventHandler(this.OnDropFile);
                return;
            case 233:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnWaveFolder);
                return;
            case 234:
            this.WaveFileFolder = ((System.Windows.Controls.TextBox)(target));
                return;
            case 235:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetReady);
                return;
            case 236:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnAddNewRecord);
                return;
            case 237:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnRecordModify);
                return;
            case 238:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnInsertRecord);
                return;
            case 239:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnRemoveRecord);
                return;
            case 240:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnNumberInteger);
                return;
            case 241:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSeqIn);
                return;
            case 242:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSeqOut);
                return;
            case 243:
            this.QSheetListView = ((System.Windows.Controls.ListView)(target));
            this.QSheetListView.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.OnQListDblClick);
            this.QSheetListView.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnQListRightClick);
                return;
            }
            this._contentLoaded = true;
        }
    }
}
