using System.Xml.Serialization;

namespace norleRex
{
    /// <summary>
    /// One product of Produkte.xml: the product code (name), the two procedure digits that a
    /// billing number must carry at positions 11-12 (verfahren) and the shipping method's
    /// display name as the element's text (Value).
    /// </summary>
    public class ProdukteProdukt
    {
        [XmlAttribute]
        public string name { get; set; }
        [XmlAttribute]
        public string verfahren { get; set; }
        [XmlText]
        public string Value { get; set; }
    }
}
