/*
 * On Awake, triggers one effect on the ToggleEffector components of the same object, chosen by the
 * inspector's _effectType. Fades act on AlphaFader effectors and slides on PanelMover effectors,
 * sending them to their start or goal state.
 */
using UnityEngine;

public class EffectSwitch : MonoBehaviour
{
    public enum EffectType
    {
        FadeIn,
        FadeOut,
        SlideStart,
        SlideGoal
    }

    [SerializeField]
    private EffectType _effectType;

    private void Awake()
    {
        // _effectType is set in the inspector; it defaults to FadeIn.
        switch ( _effectType ) {
            case EffectType.FadeIn:
                // FadeIn enables the first AlphaFader found, sends it to its start state and
                // returns, leaving any later AlphaFader untouched; the other cases act on every
                // match without enabling it.
                ToggleEffector[] effectors = GetComponents<ToggleEffector>();
                foreach ( ToggleEffector effector in effectors ) {
                    if ( effector is AlphaFader ) {
                        effector.enabled = true;
                        effector.GoStartState();
                        return;
                    }
                }
                break;
            case EffectType.FadeOut:
                ToggleEffector[] effectors2 = GetComponents<ToggleEffector>();
                foreach ( ToggleEffector effector in effectors2 )
                    if ( effector is AlphaFader )
                        effector.GoGoalState();

                break;
            case EffectType.SlideStart:
                ToggleEffector[] effectors3 = GetComponents<ToggleEffector>();
                foreach ( ToggleEffector effector in effectors3 )
                    if ( effector is PanelMover )
                        effector.GoStartState();

                break;
            case EffectType.SlideGoal:
                ToggleEffector[] effectors4 = GetComponents<ToggleEffector>();
                foreach ( ToggleEffector effector in effectors4 )
                    if ( effector is PanelMover )
                        effector.GoGoalState();

                break;
        }
    }
    private void Update()
    {
    }
}
