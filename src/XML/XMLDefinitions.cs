using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

#region XMLDEFINITIONS

namespace XML
{
    /// <summary>
    /// Definition of how an object should be represented in XML
    /// </summary>
    public class Object
    {
        [XmlElement("PosX")]
        public float xPos;
        [XmlElement("PosY")]
        public float yPos;
        [XmlElement("Rotation")]
        public float rotation;
        [XmlElement("Flip")]
        public bool flip;

        [XmlElement("ID")]
        public int id = 0;

        [XmlElement("Name")]
        public string name = string.Empty;
        [XmlElement("Type")]
        public string type = string.Empty;

        public override string ToString()
        {
            // Example: type "Props", name "Crate", id 3 gives "Props/Crate_3".
            return type + "/" + name + "_" + id;
        }




    }

    /// <summary>
    /// A named group of objects, written as a Name element and an Objects list of Object elements.
    /// </summary>
    public class ObjectKeyPair
    {

        [XmlArray("Objects"), XmlArrayItem(typeof(Object), ElementName = "Object")]
        public Object[] objects;
        [XmlElement("Name")]
        public string name;

    }

    /// <summary>
    /// A definition of how we want to store a tile's information
    /// </summary>
    public class Tile
    {
        /// <summary>
        /// The private field is not serialized; the public Positon property is, under the Position
        /// element.
        /// </summary>
        Vector2i positon;
        [XmlElement("Name")]
        public string name;
        [XmlElement("IsFloor")]
        public bool floor;

        /// <summary>
        /// Gets or sets the positon of this Tile
        /// </summary>
        [XmlElement("Position")]
        public Vector2i Positon
        {
            get
            {
                return positon;
            }

            set
            {
                positon = value;
            }
        }
    }

    /// <summary>
    /// A floor is single level of the building, containining an array of tiles
    /// </summary>
    public class Floor
    {
        [XmlArray("Items"), XmlArrayItem(typeof(ObjectKeyPair), ElementName = "Item")]
        public ObjectKeyPair[] objects;
        [XmlArray("Tiles"), XmlArrayItem(typeof(Tile), ElementName = "Tile")]
        public Tile[] tiles; //A 2D grid stored flat, each tile keeping its own position,   
        //since a 2D array can't be properly serialized
    }

    /// <summary>
    /// The XML definition of a building, with all its necessary properties
    /// </summary>
    [XmlRoot("Level")]
    public class Level
    {
        [XmlArray("Floors"), XmlArrayItem(typeof(Floor), ElementName = "Floor")]
        public Floor[] floors;
        [XmlElement("Width")]
        public int width;
        [XmlElement("Height")]
        public int height;
        [XmlElement("TWidth")]
        public float tileWidth;
        [XmlElement("THeight")]
        public float tileHeight;
    }
}
#endregion
