using System.Xml.Serialization;

namespace norleRex
{
    /// <summary>
    /// The product list read from Produkte.xml beside the exe: one Produkt element per product.
    /// </summary>
    public class Produkte
    {
        [XmlElement("Produkt")]
        public ProdukteProdukt[] Items { get; set; }
    }
}
