/*
 * A UIInput whose typed text is first reduced by Helper.FilterNumeric and then inserted at the
 * selection while the field is selected, enabled and active. Backspace characters are skipped
 * here. Enter stops processing unless Control is held on a multi-line label. On iPhone and Android
 * this method changes nothing.
 */
using UnityEngine;
using SybeVel;

public class UINumericInput : UIInput
{
    protected override void OnInput(string input)
    {
        if ( _doInit ) _Initialize();
        input = Helper.FilterNumeric( input );

        if (selected && enabled && NGUITools.GetActive(gameObject))
        {
            // Returning on iPhone and Android leaves the text and label untouched for this call.
            if (Application.platform == RuntimePlatform.IPhonePlayer) return;
            if (Application.platform == RuntimePlatform.Android) return;
            if (UICamera.selectedObject != gameObject) UICamera.selectedObject = gameObject;

            for (int i = 0, imax = input.Length; i < imax; ++i)
            {
                char ch = input[i];

                // Backspace character
                if (ch == 8)
                {
                    continue;
                }

                if (ch == '\r' || ch == '\n')
                {
                    if (label.multiLine && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
                    {
                        if (validator != null) ch = validator(_text, ch);
                        if (ch != 0)
                        {
                            // With Control held, a validator may turn the line break into another
                            // character, which is inserted; a line break itself is not inserted,
                            // yet listeners still get OnInputChanged.
                            if (ch != '\n' && ch != '\r')
                                _text = _Insert(_text, ch.ToString(), ref mSelectionStart, ref mSelectionEnd);
                            SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else if (ch >= ' ')
                {
                    if (validator != null) ch = validator(_text, ch);
                    if (ch != 0)
                    {
                        _text = _Insert(_text, ch.ToString(), ref mSelectionStart, ref mSelectionEnd);
                        SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            // Update the label and calculate the caret and offset
            _UpdateLabel();
        }
    }
}
