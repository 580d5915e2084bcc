/*
 * Shows a ResourceManager texture, keyed by _key, on the attached UITexture. Each Update checks
 * whether _key differs from the key last shown. Once the resource holds that key, it assigns the
 * texture and, if enabled, makes it pixel-perfect.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class UIPictureSprite : RNguiBase
{
    private UITexture _uiTexture;

    private ResourceManager _resource;

    [SerializeField]
    private bool _makedPixelPerfect;

    [SerializeField]
    private string _key = string.Empty;
    private string _currentKey;

    public bool DoneUpdate
    {
        get 
        {
            return _key == _currentKey;
        }
        set
        {
            // Setting false forgets the shown key, so a non-empty _key is loaded again on the next
            // Update.
            if ( value )
                _currentKey = _key;
            else
                _currentKey = string.Empty;
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        _uiTexture = GetComponent<UITexture>();
        _resource = ResourceManager.Instance;
    }

    protected override void Update()
    {
        base.Update();
        if ( !DoneUpdate ) {
            if ( _resource.IsContainsKey( _key ) ) {
                _uiTexture.mainTexture = _resource.GetTexture( _key );
                if ( _makedPixelPerfect )
                    _uiTexture.MakePixelPerfect();
                DoneUpdate = true;
                _currentKey = _key;
            }
        }
    }
}
