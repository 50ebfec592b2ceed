using UnityEngine;

/** LandSpot.cs
 * Spot de réceptions sur lequels les GrabTiles viennent "snap" lorsqu'ils se trouvent proche.
 */
public class LandSpot
{
  public RectTransform rectTransform; // UI constituant le LandSpot lui-même (position dans le canvas).
  /// <summary>
  /// Holds at most one GrabTile. A null value marks the spot as free.
  /// </summary>
  public GrabTile landedGrabTile; // GrabTile se trouvant présentement sur celui-ci (null si aucun).
}
