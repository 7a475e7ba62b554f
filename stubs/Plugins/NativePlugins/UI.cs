// Stand-in for VoxelBusters Native Plugins: UI (the native alert dialog; it stays open until the host answers it).
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class UI
    {
        public delegate void AlertDialogCompletion(string _buttonPressed);

        // Extra for the host: what the open dialog shows.
        public class AlertDialog
        {
            public string Title;
            public string Message;
            public string[] Buttons;
            internal AlertDialogCompletion Completion;
        }

        internal UI()
        {
            Engine.OnReset += () => OpenDialog = null;
        }

        // Extra for the host: the dialog on screen, or null.
        public AlertDialog OpenDialog { get; private set; }

        public void ShowAlertDialogWithMultipleButtons(string _title, string _message, string[] _buttons, AlertDialogCompletion _onCompletion)
        {
            OpenDialog = new AlertDialog { Title = _title, Message = _message, Buttons = _buttons, Completion = _onCompletion };
        }

        // Extra for the host: presses a button of the open dialog, which closes it and reports that button.
        public bool Answer(string button)
        {
            AlertDialog dialog = OpenDialog;
            if (dialog == null || dialog.Buttons == null || Array.IndexOf(dialog.Buttons, button) < 0)
            {
                return false;
            }
            OpenDialog = null;
            if (dialog.Completion != null)
            {
                dialog.Completion(button);
            }
            return true;
        }
    }
}
