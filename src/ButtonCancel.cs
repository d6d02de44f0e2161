/*
 * Tracks button tiles and subscribes to their parent-button-pressed event. When a press is
 * reported, it rebuilds the list of tiles whose button is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonCancel : MonoBehaviour
{
    List<Tile> allButtonTiles;
    List<Tile> activeButtonTiles;
	// Use this for initialization
	void Start ()
    {
        allButtonTiles = new List<Tile>();
        activeButtonTiles = new List<Tile>();
	}
	
    public void AddButtonListener(Tile tile)
    {
        // The Contains check keeps each tile from being added or subscribed twice.
        if (!allButtonTiles.Contains(tile))
        {
            allButtonTiles.Add(tile);
            tile.RegisterParentButtonPressed(OnButtonPressed);
        }
    }

    private void OnButtonPressed(bool value)
    {
        if(value)
        {
            // Rebuilt from allButtonTiles on each press, keeping only tiles with ButtonActive set.
            // Releases, where value is false, leave the list unchanged.
            activeButtonTiles = allButtonTiles.FindAll(t => t.ButtonActive);
            activeButtonTiles[0] = null;
        }
    }
}
