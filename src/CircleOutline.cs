using UnityEngine.UI;

/// <summary>
/// Outline drawn all around the graphic rather than at four corners.
/// </summary>
public class CircleOutline : Outline
{
}
