using System.Security.Cryptography;
using System.Xml;
using System;
using System.IO;
using System.Text;
using UnityEngine;

 
/// <summary>
/// Copies selected Prefs values to an encrypted XML file and restores them from it.
/// </summary>
public static class CloudXML {


	public static void SaveFile() {

		XmlWriterSettings xmlSettings = new XmlWriterSettings();
		xmlSettings.NewLineOnAttributes = false;
		xmlSettings.Indent = true;

		StringBuilder sb = new StringBuilder();
		XmlWriter xmlWriter = XmlWriter.Create (sb, xmlSettings);



		xmlWriter.WriteStartDocument ();

		xmlWriter.WriteStartElement ("GameState");

		xmlWriter.WriteStartElement ("QuitTime");
		xmlWriter.WriteStartAttribute ("value");
		// Stored as a DateTime.ToBinary string, which ReadFile parses back with FromBinary.
		xmlWriter.WriteValue (DateTime.Now.ToBinary().ToString ());
		xmlWriter.WriteEndAttribute ();
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteStartElement ("CubesCollected");
		// Covers CubeType values 1 to 4. Element names use the "Cube" suffix and Prefs keys use
		// "_Cube".
		for (int index = 1; index < 5; index++) {
			xmlWriter.WriteStartElement ((CubeType)index+"Cube");
			xmlWriter.WriteStartAttribute ("value");
			// Written as true only when the stored int is exactly 1.
			xmlWriter.WriteValue (Prefs.GetInt ((CubeType)index+"_Cube") == 1);
			xmlWriter.WriteEndAttribute ();
			xmlWriter.WriteEndElement ();
		}
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteStartElement ("RelicsCollected");

		xmlWriter.WriteStartElement ("Relic_1_Green");
		xmlWriter.WriteStartAttribute ("value");
		xmlWriter.WriteValue (Prefs.GetInt ("Relic_1_Green") == 1);
		xmlWriter.WriteEndAttribute ();
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteStartElement ("Relic_3_Green");
		xmlWriter.WriteStartAttribute ("value");
		xmlWriter.WriteValue (Prefs.GetInt ("Relic_3_Green") == 1);
		xmlWriter.WriteEndAttribute ();
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteStartElement ("Relic_3_Pink");
		xmlWriter.WriteStartAttribute ("value");
		xmlWriter.WriteValue (Prefs.GetInt ("Relic_3_Pink") == 1);
		xmlWriter.WriteEndAttribute ();
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteStartElement ("Relic_5_Green");
		xmlWriter.WriteStartAttribute ("value");
		xmlWriter.WriteValue (Prefs.GetInt ("Relic_5_Green") == 1);
		xmlWriter.WriteEndAttribute ();
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteStartElement ("Relic_5_Pink");
		xmlWriter.WriteStartAttribute ("value");
		xmlWriter.WriteValue (Prefs.GetInt ("Relic_5_Pink") == 1);
		xmlWriter.WriteEndAttribute ();
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteStartElement ("Relic_5_Blue");
		xmlWriter.WriteStartAttribute ("value");
		xmlWriter.WriteValue (Prefs.GetInt ("Relic_5_Blue") == 1);
		xmlWriter.WriteEndAttribute ();
		xmlWriter.WriteEndElement ();

		// Relics 7 to 16 with four cube types each make 40 elements, following the six fixed
		// relics.
		for (int j = 7; j < 17; j++) {	
			for (int i = 1; i < 5; i++) {
				// Element names equal the Prefs keys, so ReadFile can use the name directly as the
				// key.
				xmlWriter.WriteStartElement ("Relic_"+j+"_"+(CubeType)i);
				xmlWriter.WriteStartAttribute ("value");
				xmlWriter.WriteValue (Prefs.GetInt ("Relic_"+j+"_"+(CubeType)i) == 1);
				xmlWriter.WriteEndAttribute ();
				xmlWriter.WriteEndElement ();
			}
		}
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteStartElement ("Current_Zone");
		xmlWriter.WriteStartAttribute ("value");
		xmlWriter.WriteValue (Prefs.GetInt ("Current_Zone"));
		xmlWriter.WriteEndAttribute ();
		xmlWriter.WriteEndElement ();

		xmlWriter.WriteEndElement ();

		xmlWriter.WriteEndDocument ();
		xmlWriter.Close ();


		// The file holds Base64 text of the encrypted XML, not plain XML.
		File.WriteAllText (Application.persistentDataPath + "/cloudsave.xml", Encrypt(sb.ToString()));

	}


	public static void ReadFile() {
		if (File.Exists (Application.persistentDataPath + "/cloudsave.xml")) {

			string onDisk = Decrypt (File.ReadAllText (Application.persistentDataPath + "/cloudsave.xml"));

			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (onDisk);
			
			// ChildNodes[0] is the declaration written by WriteStartDocument, so [1] is GameState
			// and its first child is QuitTime.
			XmlNode node = doc.ChildNodes[1].ChildNodes[0];

			if(Prefs.GetString("QuitTime")!=string.Empty) {
				DateTime QuitTime = DateTime.FromBinary(Convert.ToInt64(Prefs.GetString("QuitTime")));
				DateTime cloudQuitTime = DateTime.FromBinary(Convert.ToInt64(node.Attributes[0].Value));
				DateTime onlineTime = DateTime.Now;

				TimeSpan onlineDiff = onlineTime.Subtract(cloudQuitTime);
				TimeSpan diff = onlineTime.Subtract(QuitTime);

				// A smaller gap from now means the local quit time is later than the cloud one, so
				// the local state is kept and nothing is read.
				if(diff < onlineDiff)
					return;
			}
			
			// Reading is positional and depends on the element order written by SaveFile.
			node = node.NextSibling;
			XmlNode tempNode = node.FirstChild;
			
			for (int i = 1; i < 5; i++) {
				if(tempNode!=null) {
					if(tempNode.Attributes[0].Value=="true") {
						// Values are only ever set to 1. A false in the file never clears a local
						// true.
						Prefs.SetInt((CubeType)i+"_Cube", 1);
					}
				}
				tempNode = tempNode.NextSibling;
			}
			
			node = node.NextSibling;
			tempNode = node.FirstChild;
			
			if(tempNode.Attributes[0].Value == "true")
				Prefs.SetInt ("Relic_1_Green", 1);

			tempNode = tempNode.NextSibling;
			if(tempNode.Attributes[0].Value == "true")
				Prefs.SetInt ("Relic_3_Green", 1);

			tempNode = tempNode.NextSibling;
			if(tempNode.Attributes[0].Value == "true")
				Prefs.SetInt ("Relic_3_Pink", 1);

			tempNode = tempNode.NextSibling;
			if(tempNode.Attributes[0].Value == "true")
				Prefs.SetInt ("Relic_5_Green", 1);

			tempNode = tempNode.NextSibling;
			if(tempNode.Attributes[0].Value == "true")
				Prefs.SetInt ("Relic_5_Pink", 1);

			tempNode = tempNode.NextSibling;
			if(tempNode.Attributes[0].Value == "true")
				Prefs.SetInt ("Relic_5_Blue", 1);
			
			tempNode = tempNode.NextSibling;
			for (int j = 7; j < 17; j++) {
				for (int i = 1; i < 5 && tempNode != null; i++) {
					if(tempNode.Attributes[0].Value == "true")
						Prefs.SetInt (tempNode.Name, 1);
					
					tempNode = tempNode.NextSibling;
				}
			}
			
			node = node.NextSibling;

			int zone;
			// The zone is applied only if it parses as an int.
			if(int.TryParse(node.Attributes[0].Value,out zone)) {
				Prefs.SetInt ("Current_Zone", zone);
			}
			
		}
	}
	
	/// <summary>
	/// Key, mode and padding must match Decrypt, or reading the file fails.
	/// </summary>
	private static string Encrypt(string toEncrypt) {

		byte[] keyArray = UTF8Encoding.UTF8.GetBytes("REPLACE_WITH_32_CHAR_SECRET_KEY!");

		byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

		RijndaelManaged rDel = new RijndaelManaged();
		
		rDel.Key = keyArray;
		
		rDel.Mode = CipherMode.ECB;

		rDel.Padding = PaddingMode.PKCS7;	

		ICryptoTransform cTransform = rDel.CreateEncryptor();

		byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);

		return Convert.ToBase64String (resultArray, 0, resultArray.Length);
	}

	private static string Decrypt(string toDecrypt) {

		byte[] keyArray = UTF8Encoding.UTF8.GetBytes("REPLACE_WITH_32_CHAR_SECRET_KEY!");
		
		byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

		RijndaelManaged rDel = new RijndaelManaged();
		
		rDel.Key = keyArray;
		
		rDel.Mode = CipherMode.ECB;
		
		rDel.Padding = PaddingMode.PKCS7;
		
		ICryptoTransform cTransform = rDel.CreateDecryptor();
		
		byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);

		return UTF8Encoding.UTF8.GetString(resultArray);
	}


}
