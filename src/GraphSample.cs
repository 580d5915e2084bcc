/*
 * Fills a set of Graph objects with test data. On Awake, and whenever isRedraw is set, it refills
 * each graph with count random values in [-3, 3) and sizes the background to the plotted width.
 * Each later frame it shifts in one random point per graph. A resolution-change flag is handled in
 * LateUpdate.
 */
using UnityEngine;
using SybeVel;

public class GraphSample : MonoBehaviour {
    #region 인스펙터 변수
    public bool isRedraw;
    #endregion

    #region 인스펙터 변수
    [SerializeField]
    public Graph[] graphs;
    [SerializeField]
    private UISprite _background;
    #endregion

    #region 변수
    private bool isChangeResolution;
    private UIViewport _viewPort;
    private UIDraggableCamera _draggableCamera;
    #endregion
    public bool test;
    public float lineWidth = 0.1f;
    public float xStep = 1f;
    public float yStep = 1f;
    public int count = 100;
    
    #region MonoBehaviour 이벤트 함수
    private void Awake()
    {
        _viewPort = GetComponentInChildren<UIViewport>();
        if ( _viewPort.topLeft == null )
        {
            Debug.LogError( "그래프 카메라의 ViewPort의 TopLeft를 지정해주세요." );
        }
        if ( _viewPort.bottomRight == null )
        {
            Debug.LogError( "그래프 카메라의 ViewPort의 BottomRight를 지정해주세요." );
        }
        _draggableCamera = GetComponentInChildren<UIDraggableCamera>();
        _Redraw();
    }
    #endregion
    private void OnChangeResolution()
    {
        isChangeResolution = true;
    }

    /// <summary>
    /// values needs at least one entry per graph, in graph order; each graph drops the point at
    /// index 0 and appends its value.
    /// </summary>
    public void AddPoints( params float[] values ) {
        for(int ix =  0; ix < graphs.Length; ix++) {
            graphs[ix].RemoveDataAndPoint( 0 );
            graphs[ ix ].AddDataAndPoint( values[ ix ] );
        }

        _background.transform.localPosition += new Vector3( xStep, 0, 0 );
        _draggableCamera.Scroll( -100 );
    }

    private void _Redraw()
    {
        isRedraw = false;
        foreach ( Graph graph in graphs ) {
            graph.lineWidth = lineWidth;
            graph.xStep = xStep;
            graph.yStep = yStep;

            graph.ClearData();
            for ( int ix = 0 ; ix < count ; ++ix ) {
                graph.AddData( UnityEngine.Random.Range( -3f, 3f ) );
            }

            graph.isRedraw = true;
        }
        // Background width is xStep * count, e.g. xStep 1 and count 100 give 100; the y and z
        // scale are kept.
        _background.transform.localScale = new Vector3( xStep * count, _background.transform.localScale.y, _background.transform.localScale.z );

    }
    private void Update()
    {
        if ( isRedraw ) {
            _Redraw();
        }
        if ( test ) {
            test = false;
            AddPoints( UnityEngine.Random.Range( -3f, 3f ), UnityEngine.Random.Range( -3f, 3f ), UnityEngine.Random.Range( -3f, 3f ) );
        }
        // Setting test back to true makes every following Update append points.
        test = true;
    }
    private void LateUpdate()
    {
        if ( isChangeResolution ) {
            isChangeResolution = false;
            Vector3 upperLeft = _viewPort.topLeft.transform.position;
            Vector3 bottomRight = _viewPort.bottomRight.transform.position;
            // Viewport size comes from the corner world positions. Dividing by the root's y scale
            // converts it to root units, e.g. height 2 at root scale 0.0025 gives 800.
            Vector2 widthHeight = new Vector2( bottomRight.x - upperLeft.x, upperLeft.y - bottomRight.y );
            Vector2 scale = widthHeight / Const.Root.transform.localScale.y;
            _background.transform.localScale = new Vector3( xStep * count, scale.y, _background.transform.localScale.z );
            _draggableCamera.Scroll( 100 );
        }
    }
}
