/*
 * Models an object placed on a level tile, built in two steps: CreatePrototype makes a template
 * holding a type, movement cost, color and placement rule, and PlaceInstance copies the template's
 * type and cost into a new object. The new object takes the color passed at placement and is
 * attached to a tile. Setting ParentTile, ObjectType, ObjectColor or ObjectY through their
 * properties invokes the changed callback whenever one is registered. The collected and deleted
 * callbacks fire only through their explicit methods. WriteXml saves tile coordinates, type,
 * color, zone index and, for relics, the relic type, while ReadXml reads nothing back.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

public class InstalledObject : IXmlSerializable {
    #region Serializable fields
    [XmlAttribute("ParentTile")]
	public Tile ParentTile
	{
		get { return parentTile; }
        set 
        {
            parentTile = value;
            // The null check lets the setter run before any listener has registered, as during
            // placement.
            if(cbInstalledObjectChanged != null){
                cbInstalledObjectChanged(this);
            }
        }
	}
	[XmlAttribute("ObjectType")]
	public string ObjectType
	{ 
		get { return objectType; }
        set
        {
            objectType = value;
            if(cbInstalledObjectChanged != null){
                cbInstalledObjectChanged(this);
            }
        }
	}
	[XmlAttribute("ObjectColor")]
	public string ObjectColor
	{ 
		get { return objectColor; }
        set
        {
            objectColor = value;
            if(cbInstalledObjectChanged != null){
                cbInstalledObjectChanged(this);
            }
        }
	}
    [XmlAttribute("ObjectY")]
    public int ObjectY
    { 
        get { return objectY; }
        set
        {
            objectY = value;
            if(cbInstalledObjectChanged != null){
                cbInstalledObjectChanged(this);
            }
        }
    }
	#endregion
    #region fields
    /// <summary>
    /// Written to XML only when ObjectType is exactly "Relic".
    /// </summary>
    public RelicType relicType;
    /// <summary>
    /// Default for a new object; both factories overwrite it with their color argument.
    /// </summary>
    string objectColor = "White";
    Tile parentTile;
    string objectType;
    int objectY;
    /// <summary>
    /// Set from CreatePrototype's argument, which defaults to 1, and copied from the prototype into
    /// each placed instance.
    /// </summary>
    float movementCost;
    #endregion
    #region properties
    public int ZoneIndex{ get; set; }
    #endregion

    #region callbacks
    Action<InstalledObject> cbInstalledObjectDeleted;
    Action<InstalledObject> cbInstalledObjectChanged;
    Action<InstalledObject> cbInstalledObjectCollected;

    #endregion

    System.Func<Tile, bool> funcPositionValidation;

    /// <summary>
    /// Protected, so outside code gets instances only through the static factories.
    /// </summary>
    protected InstalledObject(){

	}
	#region Creating Construcable and collectable game objects
	// Create prototype game object for bulider ui
	public static InstalledObject CreatePrototype(string objectType, string objectColor, float movementCost = 1f){
		InstalledObject obj = new InstalledObject();

		// Fields are assigned directly rather than through the setters, so no changed callback
		// fires while building.
		obj.objectType = objectType;
		obj.movementCost = movementCost;
        obj.objectColor = objectColor;
		
		// Binds the placement rule to this prototype so callers holding it can test tiles before
		// placing.
		obj.funcPositionValidation = obj.IsValidPosition;

		return obj;
	}
	// Create instance (on level) game object
	public static InstalledObject PlaceInstance(InstalledObject proto, Tile tile, string objectColor){
		//If not valid, return null

		InstalledObject obj = new InstalledObject();

		obj.objectType = proto.objectType;
		obj.movementCost = proto.movementCost;
        obj.objectColor = objectColor;
		
		// Goes through the setter, but a freshly built object has no callbacks registered, so
		// nothing is notified here.
		obj.ParentTile = tile;

		//Assign installed object to tile - This sends trggers calllback to let the graphics engine know to draw the graphic
		if(tile.AssignInstalledObject(obj) == false){
			// A false result means the tile refused the object; null is returned so callers must
			// check before using the instance.
			Debug.LogError("Cannot assign object to tile. Tile has another object already installed.");	
			return null;
		}

		tile.AssignInstalledObject(obj);
		return obj;
	}
	#endregion

	#region Game object update
    public void Update(float t){
    }
    
	/// <summary>
	/// Invokes the collected callback without a null check, so one must be registered first or a
	/// NullReferenceException is thrown.
	/// </summary>
	public void CollectInstalledObject(InstalledObject obj){
		//Display collected icon prefab
		cbInstalledObjectCollected(obj);
    }

    //delete collectable game object
	public void RemoveInstalledObject (InstalledObject obj) {
		// Same precondition as collection: at least one deleted callback must be registered.
		cbInstalledObjectDeleted(obj);
	}
	#endregion

	#region Game object callback functions
	public void RegisterInstalledObjectCollectedCallback(Action<InstalledObject> callback){
		cbInstalledObjectCollected += callback;
	}

	public void UnregisterInstalledObjectCollectedCallback(Action<InstalledObject> callback){
		cbInstalledObjectCollected -= callback;
	}

	public void RegisterInstalledObjectChangedCallback(Action<InstalledObject> callback){
			cbInstalledObjectChanged += callback;
		}

        public void UnregisterInstalledObjectChangedCallback(Action<InstalledObject> callback){
            cbInstalledObjectChanged -= callback;
		}

		public void RegisterInstalledObjectDeletedCallback(Action<InstalledObject> callback){
			cbInstalledObjectDeleted += callback;
		}

        public void UnregisterInstalledObjectDeletedCallback(Action<InstalledObject> callback){
            cbInstalledObjectDeleted -= callback;
		}
	#endregion

	#region Misc functions
	public bool IsValidPosition (Tile tile) {
		//Use temp type to determine if selected position is valid
		//Cannot place onto holes
		if(tile.TempType == TileType.Hole){
			return false;
		}
		return true;
	}

    public bool IsValidPosition_Relic(int x, int z){
        return true;
    }
    #endregion

    #region XML
    //Saving
    public XmlSchema GetSchema()
    {
        return null;
    }

    public void WriteXml(XmlWriter writer)
    {
        // ParentTile must be set, as it is for any object returned by PlaceInstance.
        writer.WriteAttributeString("X", ParentTile.X.ToString());
        writer.WriteAttributeString("Z", ParentTile.Z.ToString());
        writer.WriteAttributeString("Type", objectType);
        writer.WriteAttributeString("Color", objectColor);
        // A case-sensitive string comparison, so "relic" would skip the RelicType attribute.
        if(ObjectType == "Relic"){
            writer.WriteAttributeString("RelicType", relicType.ToString());    
        }
        
        writer.WriteAttributeString("ZoneIndex", ZoneIndex.ToString());
    }

    public void ReadXml(XmlReader reader)
    {
        
    }
    #endregion
}
