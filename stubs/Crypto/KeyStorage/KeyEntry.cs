// Stand-in for the outside safe-bag type of the PKCS#12 store (Crypto.KeyStorage.AsymmetricKeyBlob):
// one bag of the store, its bag type identifier and its ASN.1 element. Mono.Security has the same
// type (Mono.Security.X509.SafeBag) but keeps it internal, so this replacement holds the two values.
namespace Crypto.KeyStorage
{
    internal class KeyEntry
    {
        private readonly string chunk;

        private readonly Asn1Encoding.Asn1Element block;

        public KeyEntry(string chunk, Asn1Encoding.Asn1Element block)
        {
            this.chunk = chunk;
            this.block = block;
        }

        // The bag type identifier (a dotted OID).
        public string GetChunk()
        {
            return chunk;
        }

        // The whole bag element: identifier, [0] value and optional attribute set.
        public Asn1Encoding.Asn1Element GetBlock()
        {
            return block;
        }
    }
}
