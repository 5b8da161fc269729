// Stand-in for the host's Torrimex.Navsuite.UICanvas: a named layer of shapes, drawn in the order
// added, searched with ISearch; removed shapes are told so through IShape.OnRemove.
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.UICanvas
{
  public class Layer
  {
    public interface ISearch
    {
      bool Match(IShape shape);
    }

    private readonly List<IShape> _Shapes = new List<IShape>();

    public Layer(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }

    public bool Enabled { get; set; }

    public IShape[] Shapes
    {
      get { lock (_Shapes) return _Shapes.ToArray(); }
    }

    public void Add(IShape shape)
    {
      lock (_Shapes)
        _Shapes.Add(shape);
    }

    public void Remove(IShape shape)
    {
      bool removed;
      lock (_Shapes)
        removed = _Shapes.Remove(shape);
      if (removed)
        shape.OnRemove();
    }

    public void Clear()
    {
      foreach (IShape shape in Shapes)
        Remove(shape);
    }

    public IShape FindFirst(ISearch search)
    {
      foreach (IShape shape in Shapes)
        if (search.Match(shape))
          return shape;
      return null;
    }

    public void Draw(IGlobeContext g)
    {
      foreach (IShape shape in Shapes)
      {
        try
        {
          shape.Draw(g);
        }
        catch (Exception ex)
        {
          System.Diagnostics.Trace.WriteLine("Layer " + Name + ": " + ex.Message);
        }
      }
    }
  }
}
