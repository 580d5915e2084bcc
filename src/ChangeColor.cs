/*
 * Colors the sibling UISprite on each enable. A serialized color other than black is applied once.
 * Black, the default, starts a loop that sets a new random RGB color every half second.
 */
using UnityEngine;
using System.Collections;

public class ChangeColor : MonoBehaviour
{
    private UISprite _sprite;
    [SerializeField]
    private Color _color = Color.black;
    private bool _isRandomColor = false;
    void Awake()
    {
        if ( _color == Color.black )
            _isRandomColor = true;
        _sprite = GetComponent<UISprite>();
    }

    void OnEnable()
    {
        if ( !_isRandomColor )
            _sprite.color = _color;
        else
            StartCoroutine( _ColorUpdate() );
    }

    private IEnumerator _ColorUpdate()
    {
        while ( true ) {
            if ( _isRandomColor )
                _sprite.color = new Color( Random.Range( 0.0f, 1.0f ), Random.Range( 0.0f, 1.0f ), Random.Range( 0.0f, 1.0f ) );

            yield return new WaitForSeconds( 0.5f );
        }
    }
}
