/*
 * Data row pairing an Abrechnungsnummer string with a selected ProdukteProdukt, Teilnahme and
 * Status.
 */
namespace norleRex
{
    public class AbrechnungsnummerProdukt
    {
        public string Abrechnungsnummer { get; set; }
        public ProdukteProdukt Produkt { get; set; }
        public string Teilnahme { get; set; }
        public int Status { get; set; }
    }
}
