using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

/// <summary>
/// A level cube that moves from CurrTile to DestTile in two phases: first across in the X/Z plane,
/// then up or down if the two heights differ. Its position is always derived from the two tiles and
/// the two progress values.
/// </summary>
public class Cube : IXmlSerializable {
	#region Serializable fields
	[XmlAttribute ("X")]
	public float X
	{
		// Mathf.Lerp clamps its factor to 0..1, so X stays at DestTile.X while the vertical phase
		// runs. For example, X 2 to 3 at 0.25 progress gives 2.25.
		get { return Mathf.Lerp(CurrTile.X, DestTile.X, movementPercentage); }
		set { x = value; }
	}
	[XmlAttribute ("Y")]
	public float Y
	{
		// Height uses its own progress value, so it only changes during the vertical phase.
		get { return Mathf.Lerp(GetCurrentY(), GetDestY(null), yMovementPercentage); }
		set { y = value; }
	}
	[XmlAttribute ("Z")]
	public float Z
	{
		get { return Mathf.Lerp(CurrTile.Z, DestTile.Z, movementPercentage); }
		set { z = value; }
	}
	[XmlAttribute ("CurrentTile")]
	public Tile CurrTile 
	{
		get { return currTile; }
		set { 
			currTile = value;
			//After the first move cbCubeMoved will have already been assigned a function
			if(cbCubeMoved != null && destTile != null){
				cbCubeMoved(this);
			}
		}
	}
	[XmlAttribute ("DestTile")]
	public Tile DestTile
	{
		get { return destTile; }
		set 
		{ 
			destTile = value; 
			// Clearing atDest lets Update resume stepping toward the new tile.
			atDest = false;
		}
	}
	[XmlAttribute ("CubeType")]
	public CubeType CubeType
	{ 
		get; 
		set; 
	}
	#endregion

	#region fields
	float x;
	float z;
	float y;
	bool followCube = true;
	Tile currTile;
	Tile destTile; 
	float pulseStrength;
	public bool usePulse = true;

	CubeNeighbours cubeNeighbours { get{ return CubeNeighbours.Instance; } }
	#endregion
	#region properties
    public int ZoneIndex{ get; set; }
    public bool CanMove
    {
        get; set;
    }
    public bool Moving{ get; set; }
    public bool Destroyed{ get; set; }
    public bool FollowCube {
		get { return followCube; }
		set { followCube = value; }
	}
    public bool BeingPushed { get; set; }
    public bool PerformingSeperateAction { get; set; }
    public bool Teleporting { get; set; }
    public float Speed 
    {
    	get { return speed; } 
    	set { speed = value; }
    }

	#endregion

	#region Variables
	public bool atDest = false;
    public bool moveVertical = false;
    public bool cubePushVertical = false;
    float speed = 6f;
    float tempCurrY;
    float tempDestY;
	float yMovementPercentage;
    float movementPercentage;
    #endregion

    #region callbacks
    Action<Cube> cbCubePlaced;
    Action<Cube> cbCubeDeleted;
    Action<Cube> cbCubeMoved;
    Action<Cube, List<Tile>> cbCubeAtDest;
    Action<Cube> cbCubeDropped;
    #endregion

    System.Func<Tile, bool> funcPositionValidation;

    protected Cube() {
		
	}
    
	#region Update
	public void Update(float deltaTime){
		// A cube at rest does nothing until DestTile is set or PushCubeVertical is called.
		if(atDest) return;

		//To prevent issues occuring while moving vertcally the horizontal movement must be complete
		//Always start in currTile and move to destTile
		//Don't start moving cube vertical until the entire horizontal move is complete
		if(moveVertical){
			MoveVertical(deltaTime);
			return;
		}

		// MoveVertical and PushCubeVertical change the speed, so horizontal speed is reset on
		// every frame.
		speed = 6f;
		
		// The distance ignores height. Between neighbouring tiles it is 1, so at speed 6 and
		// deltaTime 0.05 progress grows by 0.3 per frame and the step completes on the fourth
		// frame.
		float distance = Vector3.Distance(new Vector3(CurrTile.X, 0, CurrTile.Z), new Vector3(DestTile.X, 0, DestTile.Z));

		//Multiply the speed by deltaTime - the time between the update functions as distance is not just speed it is speed * time
		float distanceMoved = speed * deltaTime;
		
		//Ensure that the time to get from one position to the next stays constant as the distance increases
		float movementPercentageTemp = distanceMoved / distance;

		movementPercentage += movementPercentageTemp;


		if(PerformingSeperateAction){
			// A separate action completes the horizontal step in this frame.
			movementPercentage = 1f;
		}

		if(movementPercentage >= 1){
			if(IsNextDestinationSameHeight()){

				// The cube is unassigned from the old tile before it is assigned to the new one,
				// so it is never held by both. The CurrTile setter raises the moved callback in
				// between.
				CurrTile.UnAssignCube(this);
				CurrTile = DestTile;
				CurrTile.AssignCube(this);
				movementPercentage = 0;

			}else{

	            //Only record pulseStrength if cube is moving down
	            if(GetCurrentY() > GetDestY(destTile) && usePulse){
					// The pulse strength is the height dropped: going from 3.5 to 1.5 gives 2. A
					// climb leaves it at 0, so no pulse follows.
					pulseStrength = GetCurrentY() - GetDestY(destTile);
	            } 
				moveVertical = true;
			}
		}

		// The arrival callback runs only once the tile swap has happened. Until then each frame
		// reports a move.
		if(CurrTile == DestTile){
			FinishedMove();
		}else{ 
			if(cbCubeMoved != null) cbCubeMoved(this);
		}
	}


	 //Vertical movement - Moving up and down a cliff
	void MoveVertical(float deltaTime){
        //fall quicker than you travel
		if(!cubePushVertical) Speed = 9f;
		// The vertical progress rate depends on the drop. Falling 2 units at speed 9 with
		// deltaTime 0.02 adds 0.09 per frame.
		float distance = Mathf.Abs((GetCurrentY()) - (GetDestY(null)));

		float distanceMoved = speed * deltaTime;
		float movementPercentageTemp = distanceMoved / distance;

		yMovementPercentage += movementPercentageTemp;

        // Teleporting completes the vertical step in this frame.
        if(Teleporting){
            yMovementPercentage = 1f;
        }

		if(yMovementPercentage >= 1){
			// Only a real drop pulses nearby tiles and raises the dropped callback. White death, a
			// disabled pulse and landing on a button tile suppress both.
			if(pulseStrength > 0 && !CubeDeath.Instance.whiteDeath && usePulse && DestTile.VisibleType != TileType.Button){
				TilePulseController.Instance.ActivateTilePulse(FindNeighbourTiles(false, 0), 
					DestTile, CubeVisualsController.Instance.cubeMap[this].transform.position, pulseStrength, false);
				if(cbCubeDropped != null) cbCubeDropped(this);
			}
        	CurrTile.UnAssignCube(this);
			CurrTile = DestTile;
        	CurrTile.AssignCube(this);
			yMovementPercentage = 0;
			moveVertical = false;
			cubePushVertical = false;
			// Speed, push state and pulse strength are reset here so the next move starts from the
			// default horizontal values.
			Speed = 6f;
            pulseStrength = 0f;
		}
		if(cbCubeMoved != null) cbCubeMoved(this);
	}

	/// <summary>
	/// The atDest guard makes the arrival work run only once per destination. During a separate
	/// action, CanMove is left unchanged.
	/// </summary>
	void FinishedMove(){
		if(!atDest){
        	if(!PerformingSeperateAction){
				CanMove = true;
        	}

        	BeingPushed = false;
            atDest = true;
			if(cbCubeAtDest != null){ 
				cbCubeAtDest(this, FindNeighbourTiles(false, 0));
			}
		}
	}
    #endregion
    #region Prototype and Instances
	//Create prototype cube to use in visual menu
	public static Cube CreatePrototype(CubeType type){
		// A prototype sits on no tile. It only carries the type and the validator used by
		// PlaceInstance.
		Cube obj = new Cube();

		obj.CubeType = type;
		obj.funcPositionValidation = obj.IsValidPosition;
		return obj;
	}

	//Creates instance of cube on level
	public static Cube PlaceInstance(Cube proto, Tile tile){

		//check if tile already has a cube
		if(proto.funcPositionValidation(tile) == false){
			return null;
		}
		Cube obj = new Cube();

		obj.CubeType = proto.CubeType;
		obj.CurrTile = tile;
		obj.DestTile = tile;
		obj.X = tile.X; 
		obj.Z = tile.Z;
		tile.AssignCube(obj);

		obj.CanMove = true;

		return obj;
	}

	//Used to check if cubes are legal in level
	public static Cube PlaceTemp(Cube proto, Tile tile){
		// This cube is neither validated nor assigned to the tile, so the level never sees it.
		Cube obj = new Cube();

		obj.CubeType = proto.CubeType;
		obj.CurrTile = tile;
		obj.DestTile = tile;
		obj.X = tile.X; 
		obj.Z = tile.Z;
		obj.Y = tile.VisibleY + 0.5f;

		return obj;
	}
	#endregion
	#region Supporting functions
	//deleting cube
	public void RemoveCube (Cube obj) {
		// At least one deleted callback must be registered, because invoking a null delegate
		// throws.
		cbCubeDeleted(obj);
	}

	public void SetDestination (Tile tile) {
        if (!CurrTile.IsNeighbour(tile)) {
		}
        
		// Adjacency is not enforced, so any tile can become the destination.
		DestTile = tile;
	}

    //check if next tile is on the same level
    bool IsNextDestinationSameHeight(){
        
        // Any difference in height, including one caused by a cube below, sends the move into the
        // vertical phase.
        if(GetCurrentY() != GetDestY(null)){
            return false;
        }
        
        return true;
    }

    // Validation
	public bool IsValidPosition (Tile tile) {
		//Use temp and visible type to determine if selected position is valid
		//Colored cubes cant move into holes
		//Cannot move onto holes

        if(SceneManager.GetActiveScene().name == "Builder Scene"){
            // The builder checks only the planned type, not the visible type or the cube colour.
            if(tile.TempType == TileType.Hole){
                return false;
            }
            return true;
        }

		//Add green cube path functionality
		if(CubeType == CubeType.Green){
			// For a green cube, validation has side effects: the hole or hidden tile becomes a
			// normal tile at the current cube's height, and it is counted against the green path.
			if(tile.VisibleType == TileType.Empty || tile.TileDirectionTypes[(int)CameraController.Instance.CamDirection] == TileType.Hidden){
				tile.ChangeTileTypeOrHeight(TileType.Normal, CubeController.Instance.CurrentCube.CurrTile.VisibleY);
				CubeController.Instance.GreenPathCount--;
				CubeController.Instance.GreenPathTiles.Add(tile);
				tile.IsGreenPath = true;
				return true;
			}
		}

		// White cubes may enter holes and blue cubes may enter hidden tiles. Other cubes are
		// rejected, and a fake cube drop is shown.
		if(tile.VisibleType == TileType.Empty && CubeType != CubeType.White){
			CubeVisualsController.Instance.DropFakeCubeOnSpawn(CubeType);
			return false;
		}

        if(tile.VisibleType == TileType.Hidden && CubeType != CubeType.Blue){
			CubeVisualsController.Instance.DropFakeCubeOnSpawn(CubeType);
			return false;
		}
        
		return true;
	}
    #endregion

    #region Pre-Allocation 

    /// <summary>
    /// Returns existing tiles in a square of side 11 + 2 × height, centred on the cube. At height 3
    /// the side is 17, covering X−8 to X+8. Only the falling width is capped at 81.
    /// </summary>
    public List<Tile> FindNeighbourTiles(bool falling, int fallingHeight)
    {
        //We need to increase the neighbours we active as the map height increases
        int borderWidth;
        if(falling){
            
            borderWidth = 11 + (fallingHeight * 2);
            if(borderWidth > 81){
                borderWidth = 81;
            }        
        }else{
            borderWidth = 11 + (Mathf.FloorToInt(GetCurrentY()) * 2); 
        }
        //Need to allocate enough tiles to ensure one per pool thats accesible
        //Need to work out how many tiles above and below

        List<Tile> neighbourTiles = new List<Tile>();

        //Work out starting points
        int startX = (int)X - (borderWidth / 2);
        // The cast truncates the interpolated position, so the window can be off-centre while the
        // cube is moving.
        int startZ = (int)Z - (borderWidth / 2);

        for (int x = (int)X - (borderWidth / 2); x < (startX + borderWidth); x++)
        {
            for (int z = (int)Z - (borderWidth / 2); z < (startZ + borderWidth); z++)
            {
                // Coordinates without a tile are skipped, so the list can be empty at the edge of
                // the map.
                if(LevelController.Instance.Level.GetTileAt(x, z) != null){
                    neighbourTiles.Add(LevelController.Instance.Level.GetTileAt(x, z));
                }
            }
        }

        return neighbourTiles;
    }
    #endregion

    #region Vertical functions
    // A cubes Y can be overriden with PushCubeVertical when another Cubes vertical position is being altered by falling
    // If the current vertical tile + 1 == Cube push it up
    // If the current vertical tile - 1 == Cube push it down
    public float GetCurrentY(){
		if(cubePushVertical == true){
			return tempCurrY;
		}

        // Without the visuals controller there is no stack lookup, so only the tile height counts.
        if(CubeVisualsController.Instance == null){
            return CurrTile.VisibleY + 0.5f;
        }

        // A stacked cube sits on the cube below it. Tile height 2 with 1 below gives 3.5.
        if(cubeNeighbours.GetCubeBelowHeight(CurrTile, CubeVisualsController.Instance.cubeMap[this].transform.position.y) > 0){
            return (cubeNeighbours.GetCubeBelowHeight(CurrTile, CubeVisualsController.Instance.cubeMap[this].transform.position.y) + CurrTile.VisibleY) + 0.5f;
        }

        return CurrTile.VisibleY + 0.5f;
    }
	public float GetDestY(Tile tile){
		if(cubePushVertical == true){
			return tempDestY;
		}
        // A null tile means DestTile. Unlike GetCurrentY, this requires the visuals controller and
        // a cubeMap entry for this cube.
        if(tile == null){   
    		if(cubeNeighbours.GetCubeBelowHeight(DestTile, CubeVisualsController.Instance.cubeMap[this].transform.position.y) > 0){
                return (cubeNeighbours.GetCubeBelowHeight(DestTile, CubeVisualsController.Instance.cubeMap[this].transform.position.y) + DestTile.VisibleY) + 0.5f;
            }
    		return DestTile.VisibleY + 0.5f;
        }

    	if(cubeNeighbours.GetCubeBelowHeight(tile, CubeVisualsController.Instance.cubeMap[this].transform.position.y) > 0){
            return (cubeNeighbours.GetCubeBelowHeight(tile, CubeVisualsController.Instance.cubeMap[this].transform.position.y) + tile.VisibleY) + 0.5f;
        }
		return tile.VisibleY + 0.5f;
	}

	/// <summary>
	/// Moves the cube exactly one unit from its visual height, for example from 2.5 up to 3.5. The
	/// override heights replace tile-based heights until the vertical step finishes.
	/// </summary>
	public void PushCubeVertical(bool pushUp){
		Speed = 4f;
		if(pushUp == true){
			tempCurrY = CubeVisualsController.Instance.cubeMap[this].transform.position.y;
			tempDestY = tempCurrY + 1;
		}else{
			tempCurrY = CubeVisualsController.Instance.cubeMap[this].transform.position.y;
			tempDestY = tempCurrY - 1;
		}
		atDest = false;
		moveVertical = true;
		cubePushVertical = true;
	}
	#endregion		

	#region Callback methods
	 public void RegisterCubeMovedCallback(Action<Cube> callback){
			// Registering the same delegate twice makes it run twice, and each unregister removes
			// one copy.
			cbCubeMoved += callback;
		}

        public void UnregisterCubeMovedCallback(Action<Cube> callback){
            cbCubeMoved -= callback;
		}

		public void RegisterCubeAtDestCallback(Action<Cube, List<Tile>> callback){
			cbCubeAtDest += callback;
		}

        public void UnregisterCubeAtDestCallback(Action<Cube, List<Tile>> callback){
            cbCubeAtDest -= callback;
		}

		public void RegisterCubePlacedCallback(Action<Cube> callback){
			cbCubePlaced += callback;
		}

       public void UnregisterCubePlacedCallback(Action<Cube> callback){
            cbCubePlaced -= callback;
		}

		public void RegisterCubeDeletedCallback(Action<Cube> callback){
			cbCubeDeleted += callback;
		}
        public void UnregisterCubeDeletedCallback(Action<Cube> callback){
            cbCubeDeleted -= callback;
		}

        public void RegisterCubeDroppedCallback(Action<Cube> callback){
            cbCubeDropped += callback;
        }
        public void UnregisterCubeDroppedCallback(Action<Cube> callback){
            cbCubeDropped -= callback;
        }
	#endregion

    #region XML
    public XmlSchema GetSchema()
    {
        return null;
    }

    public void WriteXml(XmlWriter writer)
    {
        // The tile coordinates are saved rather than the interpolated position. Height is not
        // saved, and the cube type is written as its integer value.
        writer.WriteAttributeString("X", CurrTile.X.ToString());
        writer.WriteAttributeString("Z", CurrTile.Z.ToString());
        writer.WriteAttributeString("CubeType", ((int)CubeType).ToString());
    }

    public void ReadXml(XmlReader reader)
    {
        
    }    
    #endregion
}
