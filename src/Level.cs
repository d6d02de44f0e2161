using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

// The tile grid, its cubes and installed objects. Saved as <Level Width Depth> holding Tile, Cube and InstalledObject elements.
public class Level : IXmlSerializable
{
	Tile[,] tiles;
	public List<InstalledObject> installedObjects;

	Action<Cube> cbCubePlaced;
	Action<InstalledObject> cbInstalledObjectPlaced;

	public int Width { get; protected set; }
	public int Depth { get; protected set; }

	public Level(int width, int depth)
	{
		SetupLevel(width, depth);
	}

	// For XmlSerializer.
	Level()
	{
	}

	void SetupLevel(int width, int depth)
	{
		Width = width;
		Depth = depth;
		tiles = new Tile[width, depth];
		installedObjects = new List<InstalledObject>();
		for (int x = 0; x < width; x++)
		{
			for (int z = 0; z < depth; z++)
			{
				tiles[x, z] = new Tile(this, x, z);
			}
		}
	}

	public Tile GetTileAt(int x, int z)
	{
		if (x < 0 || x >= Width || z < 0 || z >= Depth) return null;
		return tiles[x, z];
	}

	public void Update(float deltaTime)
	{
		// A copy, because a cube's update can add or remove cubes.
		foreach (Cube c in CubeController.Instance.Cubes.ToArray())
		{
			c.Update(deltaTime);
		}
		foreach (InstalledObject o in installedObjects.ToArray())
		{
			o.Update(deltaTime);
		}
	}

	public Cube PlaceCube(CubeType type, Tile tile)
	{
		Cube cube = Cube.PlaceInstance(Cube.CreatePrototype(type), tile);
		if (cube == null) return null;
		CubeController.Instance.Cubes.Add(cube);
		if (cbCubePlaced != null) cbCubePlaced(cube);
		return cube;
	}

	// A null or empty relicType leaves the default.
	public InstalledObject PlaceInstalledObject(string objectType, Tile tile, string objectColor, int zoneIndex, string relicType)
	{
		InstalledObject obj = InstalledObject.PlaceInstance(InstalledObject.CreatePrototype(objectType, objectColor), tile, objectColor);
		if (obj == null) return null;
		obj.ZoneIndex = zoneIndex;
		if (!string.IsNullOrEmpty(relicType)) obj.relicType = Enum.Parse<RelicType>(relicType);
		installedObjects.Add(obj);
		if (cbInstalledObjectPlaced != null) cbInstalledObjectPlaced(obj);
		return obj;
	}

	public void RegisterTileChanged(Action<Tile> callback)
	{
		foreach (Tile t in tiles)
		{
			t.RegisterTileChangedCallback(callback);
		}
	}

	public void RegisterCubePlaced(Action<Cube> callback)
	{
		cbCubePlaced += callback;
	}

	public void UnregisterCubePlaced(Action<Cube> callback)
	{
		cbCubePlaced -= callback;
	}

	public void RegisterInstalledObjectPlaced(Action<InstalledObject> callback)
	{
		cbInstalledObjectPlaced += callback;
	}

	#region XML
	public XmlSchema GetSchema()
	{
		return null;
	}

	public void WriteXml(XmlWriter writer)
	{
		writer.WriteAttributeString("Width", Width.ToString());
		writer.WriteAttributeString("Depth", Depth.ToString());
		for (int z = 0; z < Depth; z++)
		{
			for (int x = 0; x < Width; x++)
			{
				Tile t = tiles[x, z];
				if (t.TempType == TileType.Empty && t.NorthType == TileType.Empty && t.EastType == TileType.Empty &&
					t.SouthType == TileType.Empty && t.WestType == TileType.Empty) continue;

				writer.WriteStartElement("Tile");
				writer.WriteAttributeString("X", t.X.ToString());
				writer.WriteAttributeString("Z", t.Z.ToString());
				writer.WriteAttributeString("TempType", t.TempType.ToString());
				writer.WriteAttributeString("TempHeight", t.TempHeight.ToString());
				writer.WriteAttributeString("NorthType", t.NorthType.ToString());
				writer.WriteAttributeString("EastType", t.EastType.ToString());
				writer.WriteAttributeString("SouthType", t.SouthType.ToString());
				writer.WriteAttributeString("WestType", t.WestType.ToString());
				writer.WriteAttributeString("NorthY", t.NorthY.ToString());
				writer.WriteAttributeString("EastY", t.EastY.ToString());
				writer.WriteAttributeString("SouthY", t.SouthY.ToString());
				writer.WriteAttributeString("WestY", t.WestY.ToString());
				writer.WriteAttributeString("TileColor", t.TileColor.ToString());
				writer.WriteAttributeString("ZoneIndex", t.ZoneIndex.ToString());
				writer.WriteAttributeString("DoorIndex", t.DoorIndex.ToString());
				writer.WriteAttributeString("ParentButtonActive", XmlConvert.ToString(t.ParentButtonActive));
				writer.WriteAttributeString("ParentButtonType", t.ParentButtonType.ToString());
				writer.WriteAttributeString("ParentButtonY", t.ParentButtonY.ToString());
				WriteLink(writer, "Teleport", t.LinkedTeleportTile);
				WriteLink(writer, "Door", t.LinkedDoorTile);
				WriteLink(writer, "ParentButton", t.ParentButton);
				writer.WriteEndElement();
			}
		}
		foreach (Cube c in CubeController.Instance.Cubes)
		{
			writer.WriteStartElement("Cube");
			c.WriteXml(writer);
			writer.WriteEndElement();
		}
		foreach (InstalledObject o in installedObjects)
		{
			writer.WriteStartElement("InstalledObject");
			o.WriteXml(writer);
			writer.WriteEndElement();
		}
	}

	void WriteLink(XmlWriter writer, string name, Tile t)
	{
		if (t != null) writer.WriteAttributeString(name, t.X + "," + t.Z);
	}

	// Missing attributes give their defaults. Cubes are placed once every tile has been read.
	public void ReadXml(XmlReader reader)
	{
		SetupLevel(ReadInt(reader, "Width"), ReadInt(reader, "Depth"));
		List<int[]> cubes = new List<int[]>();
		int depth = reader.Depth;
		if (reader.IsEmptyElement)
		{
			reader.Read();
			return;
		}
		while (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
			{
				reader.Read();
				break;
			}
			if (reader.NodeType != XmlNodeType.Element) continue;

			Tile t = GetTileAt(ReadInt(reader, "X"), ReadInt(reader, "Z"));
			switch (reader.Name)
			{
				case "Tile":
					ReadTile(reader, t);
					break;
				case "Cube":
					cubes.Add(new int[] { t.X, t.Z, ReadInt(reader, "CubeType") });
					break;
				case "InstalledObject":
					PlaceInstalledObject(reader.GetAttribute("Type"), t, reader.GetAttribute("Color") ?? "White",
						ReadInt(reader, "ZoneIndex"), reader.GetAttribute("RelicType"));
					break;
			}
		}
		foreach (int[] c in cubes)
		{
			PlaceCube((CubeType)c[2], tiles[c[0], c[1]]);
		}
	}

	void ReadTile(XmlReader reader, Tile t)
	{
		t.TempType = ReadEnum(reader, "TempType", TileType.Empty);
		t.TempHeight = ReadInt(reader, "TempHeight");
		t.NorthType = ReadEnum(reader, "NorthType", TileType.Empty);
		t.EastType = ReadEnum(reader, "EastType", TileType.Empty);
		t.SouthType = ReadEnum(reader, "SouthType", TileType.Empty);
		t.WestType = ReadEnum(reader, "WestType", TileType.Empty);
		t.NorthY = ReadInt(reader, "NorthY");
		t.EastY = ReadInt(reader, "EastY");
		t.SouthY = ReadInt(reader, "SouthY");
		t.WestY = ReadInt(reader, "WestY");
		t.TileColor = ReadEnum(reader, "TileColor", CubeType.White);
		t.ZoneIndex = ReadInt(reader, "ZoneIndex");
		t.DoorIndex = ReadInt(reader, "DoorIndex");
		string s = reader.GetAttribute("ParentButtonActive");
		t.ParentButtonActive = s != null && XmlConvert.ToBoolean(s);
		t.ParentButtonType = ReadEnum(reader, "ParentButtonType", TileType.Empty);
		t.ParentButtonY = ReadInt(reader, "ParentButtonY");
		// Every tile exists already, so links resolve at once.
		t.LinkedTeleportTile = ReadLink(reader, "Teleport");
		t.LinkedDoorTile = ReadLink(reader, "Door");
		t.ParentButton = ReadLink(reader, "ParentButton");
		if (t.ParentButton != null) t.ParentButton.RegisterParentButtonPressed(t.OnParentButtonPressed);
	}

	Tile ReadLink(XmlReader reader, string name)
	{
		string s = reader.GetAttribute(name);
		if (s == null) return null;
		string[] xz = s.Split(',');
		return GetTileAt(int.Parse(xz[0]), int.Parse(xz[1]));
	}

	static int ReadInt(XmlReader reader, string name)
	{
		string s = reader.GetAttribute(name);
		return s == null ? 0 : int.Parse(s);
	}

	static T ReadEnum<T>(XmlReader reader, string name, T def) where T : struct
	{
		string s = reader.GetAttribute(name);
		return s == null ? def : Enum.Parse<T>(s);
	}
	#endregion
}
