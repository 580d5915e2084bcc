/*
 * Plays UI sound effects as one-shots on the AudioSource of a single scene manager, which the
 * static PlaySound calls find and cache. A sound is chosen by index into clips, by SoundType, or
 * by button kind, each mapped to an inspector-set clip and volume. A missing manager, an unmapped
 * type or an out-of-range index plays nothing.
 */
using UnityEngine;
using System;


/// <summary>
/// 사운드 매니저. 유니티 씬에 하나 배치한다.
/// </summary>
[RequireComponent(typeof(AudioSource)), ExecuteInEditMode]
public class UIAudioManager : MonoBehaviour
{
    [Serializable]
    public class SoundOption
    {
        public float volume;
        public AudioClip clip;
    }
    public enum SoundType
    {
        CommonButton,
        ToggleButton,
        TabButton,
        /// <summary>
        /// Notice is fixed at 4, so no member has 3 and Warning is 5; values not handled in
        /// _GetSound give no sound.
        /// </summary>
        Notice = 4,
        Warning,
    }
    protected static UIAudioManager _instance;
    protected static bool _isAvailable
    {
        get
        {
            return _Instance != null; 
        }
    }
    protected static UIAudioManager _Instance
    {
        get
        {
            // The first successful search is cached; while no manager exists, each call searches
            // the scene again.
            if ( _instance == null ) {
                _instance = FindObjectOfType( typeof( UIAudioManager ) ) as UIAudioManager;
            }
            return _instance;
        }
    }

    public bool refreshAssets;
    public AudioClip[] clips;
    public SoundOption commonButtonSound;
    public SoundOption toggleButtonSound;
    public SoundOption tabButtonSound;
    public SoundOption listItemSound;
    public SoundOption noticeSound;
    public SoundOption warningSound;
    public string path = "Sounds/SFX";

    protected void Update()
    {
    }

    protected SoundOption _GetSound( SoundType soundType )
    {
        switch ( soundType ) {
            case SoundType.CommonButton:        return commonButtonSound;
            case SoundType.ToggleButton:        return toggleButtonSound;
            case SoundType.TabButton:           return tabButtonSound;
            case SoundType.Notice:              return noticeSound;
            case SoundType.Warning:             return warningSound;
            default:                            return null;
        }
    }
    protected virtual SoundOption _GetSound( UIButtonBase button )
    {
        // Checks run in this order and the first match wins; any other button type returns null
        // and stays silent.
        if ( button is UICommonButton ) {
            return commonButtonSound;
        } else if ( button is UITabButton2 ) {
            return tabButtonSound;
        } else if ( button is UIToggleButton ) {
            return toggleButtonSound;
        } else if ( button is UIListItem3 ) {
            return listItemSound;
        }
        return null;
    }
    
    public static void PlaySound(int audioIndex)
    {
        if ( !_isAvailable ) return;

        UIAudioManager manager = _Instance;
        // Valid indices run from 0 to clips.Length - 1, e.g. with 3 clips, 3 or -1 plays nothing;
        // index sounds play at volume 1.
        if ( audioIndex >= manager.clips.Length || audioIndex < 0 ) {
            return;
        }

        _PlaySound( manager, new SoundOption() { clip = manager.clips[ audioIndex ], volume = 1 } );
    }

    public static void PlaySound(SoundType soundType)
    {
        if ( !_isAvailable ) return;

        UIAudioManager manager = _Instance;
        SoundOption option = manager._GetSound( soundType );
        if ( option == null )
            return;
        _PlaySound( manager, option );
    }
    
    public static void PlaySound( UIButtonBase button )
	{
        if ( !_isAvailable ) return;

		UIAudioManager manager = _Instance;

        SoundOption option = manager._GetSound( button );
        if ( option == null )
            return;

        _PlaySound( manager, option );
    }

    protected static void _PlaySound( UIAudioManager audioManager, SoundOption sound )
    {
        // PlayOneShot lets several clips overlap on one AudioSource without cutting each other
        // off.
        audioManager.audio.PlayOneShot( sound.clip, sound.volume );
    }

}
