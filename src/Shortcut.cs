/*
 * A named set of key bindings, each Unit tying a key and its options to an action. Run tries, in
 * order: a SendMessage of functionName to target, a direct onClick call on the button when
 * forceGlobal is set, and otherwise an OnClick message to the button, sent only when the button is
 * enabled and Window.IsOverTheDim accepts it.
 */
using UnityEngine;

[System.Serializable]
public class Shortcut : MonoBehaviour
{
    [System.Serializable]
    public class Unit
    {
        public KeyCode key;

        public KeyOption keyOption;
        public KeyCombine combineOption;

        public string functionName;
        public GameObject target;

        public UIStateButton button;

        public bool forceGlobal = false;

        public void Run()
        {
            if (target != null)
            {
                // With a target set, the button is ignored even when assigned.
                target.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
            }
            else if (forceGlobal && button != null && button.onClick != null)
            {
                button.onClick();
            }
            else
            {
                if (button != null && button.IsEnabled && Window.IsOverTheDim(button))
                {
                    button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public string shortcutName;
    public Unit[] units;
}
