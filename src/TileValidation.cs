using UnityEngine;

/// <summary>
/// Scene-wide rules for whether a cube may enter a tile (ValidMove) and whether it survives there
/// (SurviveMove).
/// </summary>
public class TileValidation : MonoBehaviour {
    public static TileValidation Instance { get; protected set; }

    void OnEnable() {
        // A second instance logs an error and leaves Instance on the first.
        if (Instance != null) {
            Debug.LogError("-- Tile Validation -- Cannot have more than one of these");
            return;
        }
        Instance = this;
    }

    //specify if a tile is valid to move to
    public bool ValidMove(Cube cube, Tile destTile) {

        // Full relics never block. A Cube relic blocks any cube whose type name differs from its
        // ObjectColor string, and a Cage blocks every cube.
        if(destTile.InstalledObject != null && destTile.InstalledObject.ObjectType == "Relic" && destTile.InstalledObject.relicType != RelicType.Full) {

            if(destTile.InstalledObject.relicType == RelicType.Cube ) {
                if(destTile.InstalledObject.ObjectColor != cube.CubeType.ToString()) {
                    return false;
                }
            }

            if(destTile.InstalledObject.relicType == RelicType.Cage) {
                return false;
            }
        }

        //return true if we passed all restrictions

        if (destTile.VisibleType == TileType.Normal)
            return true;
        if (destTile.VisibleType == TileType.Empty)
            return true;
        if (destTile.VisibleType == TileType.Hidden)
            return true;
        if (destTile.VisibleType == TileType.Button)
            return true;
        if (destTile.VisibleType == TileType.Teleport)
            return true;
        // Elevators of the cube's colour, White or Orange always accept. Otherwise the move is
        // refused only when the cube is lower than the elevator, e.g. cube Y 2 onto elevator Y 3.
        // Equal or higher falls through to true.
        if (destTile.VisibleType == TileType.Elevator ) {
            if (destTile.TileColor == cube.CubeType || destTile.TileColor == CubeType.White || destTile.TileColor == CubeType.Orange)
                return true;
            else if (cube.GetCurrentY() - destTile.VisibleY < 0)
                return false;
        }

        //if there are any failures we wont get to here
        return true;
    }

    //specify if you can survive moving to a tile
    public bool SurviveMove(Cube cube, Tile destTile) {
        //cant move up
        if (destTile.VisibleY > cube.GetCurrentY() && destTile.VisibleType != TileType.Elevator)
            return false;

        //destTile is a hole
        if (destTile.VisibleType == TileType.Empty)
            return false;

        // Only Blue cubes survive on Hidden tiles, though ValidMove still lets any cube enter one.
        // Moving upward is survivable only onto an elevator.
        if (destTile.VisibleType == TileType.Hidden) {
            if (cube.CubeType != CubeType.Blue)
                return false;
        }

        //we passed all tests, we can survive
        return true;
    }
}
