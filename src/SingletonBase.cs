using UnityEngine;


// 싱글톤 클래스를 만들기 위한 템플릿 클래스
// 클래스의 인스턴스를 한번만 초기화할 수 있고 그 초기화 전까지 대기시킴.
public abstract class SingletonBase<T> : MonoBehaviour where T : SingletonBase<T>
{
    private static T _instance;
    public static T Instance
    {
        // The first access searches the scene and calls OnInitialize once; if nothing is found it
        // logs an error and returns null.
        get
        {
            // 싱글톤 인스턴스가 초기화되지 않으면 초기화함.
            if ( _instance == null ) {
                // 게임 오브젝트에서 T타입의 인스턴스를 찾음.
                _instance = FindObjectOfType( typeof( T ) ) as T;
                if ( _instance == null ) {
                    Debug.LogError( "Problem during the creation of " + typeof( T ).ToString() );
                } else {
                    _instance.OnInitialize();
                }
            }
            return _instance;
        }
    }
    protected void Awake()
    {
        // Only the first instance becomes the singleton; later copies still get OnAwake but are
        // not registered.
        if ( _instance == null ) {
            _instance = this as T;
            _instance.OnInitialize();
        }
        OnAwake();
    }
    protected void Start()
    {
        OnStart();
    }
    protected void Update()
    {
        OnUpdate();
    }
    /// <summary>
    /// The reference is cleared on quit so that later lookups search again and do not reuse a
    /// destroyed object.
    /// </summary>
    protected virtual void OnApplicationQuit()
    {
        _instance = null;
    }

    protected virtual void OnInitialize()
    {
    }
    protected virtual void OnAwake()
    {
    }
    protected virtual void OnStart()
    {
    }
    protected virtual void OnUpdate()
    {
    }
}
