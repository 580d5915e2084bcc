using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line graph of samples: sample i is drawn at x = i * xStep, y = value * yStep. Samples taken
/// out at the front and added at the back slide the line along x; isRedraw rebuilds the line from
/// the samples. The line renderer draws the points.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class Graph : MonoBehaviour
{
    public float lineWidth = 0.1f;
    public float xStep = 1f;
    public float yStep = 1f;
    public bool isRedraw;

    List<float> _data = new List<float>();
    List<Vector3> _points = new List<Vector3>();

    public List<float> Data { get { return _data; } }
    public List<Vector3> Points { get { return _points; } }

    public void ClearData()
    {
        _data.Clear();
        _points.Clear();
    }

    public void AddData(float value)
    {
        _data.Add(value);
    }

    /// <summary>
    /// Adds a sample and its point one xStep past the last point.
    /// </summary>
    public void AddDataAndPoint(float value)
    {
        float x = _points.Count == 0 ? 0f : _points[_points.Count - 1].x + xStep;
        _data.Add(value);
        _points.Add(new Vector3(x, value * yStep, 0f));
        _DrawLine();
    }

    /// <summary>
    /// Index 0 is the oldest sample.
    /// </summary>
    public void RemoveDataAndPoint(int index)
    {
        if (index < 0 || index >= _data.Count)
            return;

        _data.RemoveAt(index);
        if (index < _points.Count)
            _points.RemoveAt(index);
        _DrawLine();
    }

    void _DrawLine()
    {
        LineRenderer line = GetComponent<LineRenderer>();
        line.useWorldSpace = false;
        line.SetWidth(lineWidth, lineWidth);
        line.SetVertexCount(_points.Count);
        for (int i = 0; i < _points.Count; i++)
            line.SetPosition(i, _points[i]);
    }

    void Update()
    {
        if (!isRedraw)
            return;

        isRedraw = false;
        _points.Clear();
        for (int i = 0; i < _data.Count; i++)
            _points.Add(new Vector3(i * xStep, _data[i] * yStep, 0f));
        _DrawLine();
    }
}
