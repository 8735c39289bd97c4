/*
 * Assets that set which figure stands left and right in each level, with per-figure position and
 * scale lists.
 */
using System;
using UnityEngine;

[Serializable]
public class FigureData
{
  public Enums.Figure figure;
  public Vector3 placement;
  public Vector3 scale;
}

[Serializable]
public class FigurePlacement : ScriptableObject
{
  public Enums.FredericLevel level;

  public Enums.Figure leftFigure;
  public Enums.Figure rightFigure;

  public FigureData[] leftFigureData;
  public FigureData[] rightFigureData;
}
