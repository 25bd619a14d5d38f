/*
 * A WPF Popup whose text boxes, when about to take keyboard focus, activate the native window
 * hosting them. A single class handler registered in the static constructor covers every instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Media.Effects;



namespace RALMETEC.Bill.Plugin.BillQuote
{
    public class CommonPopup : System.Windows.Controls.Primitives.Popup
    {
        // ✅ Win32 API를 이용해 실제 윈도우에 포커스를 부여
        [DllImport("user32.dll", EntryPoint = "SetActiveWindow")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);

        public CommonPopup()
        {
        }

        static CommonPopup()
        {
            // The final true makes the handler run even when another handler has already marked
            // the focus event handled.
            EventManager.RegisterClassHandler(
                typeof(CommonPopup),
                UIElement.PreviewGotKeyboardFocusEvent,
                new KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus),
                true);
        }

        private static void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus is TextBoxBase tb)
            {
                // The native handle is read only when the text box is presented through an
                // HwndSource; otherwise no window is activated.
                if (PresentationSource.FromVisual(tb) is HwndSource hs)
                {
                    // ✅ 소유 윈도우가 키보드 입력을 받도록 보장
                    SetActiveWindow(hs.Handle);
                }
            }
        }
    }
}
