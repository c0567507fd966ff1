using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briradex.DynamicRetail.Signature
{
    /// <summary>
    /// Datenerfassungsprotokoll (DEP) im Exportformat der RKSV: Beleggruppen je Signaturzertifikat.
    /// </summary>
    public class DatenErfassungsProtokoll
    {
        public List<Beleggruppe> Beleggruppen { get; } = new List<Beleggruppe>();

        /// <summary>
        /// Exportformat: {"Belege-Gruppe":[{"Signaturzertifikat", "Zertifizierungsstellen", "Belege-kompakt"}]},
        /// Zertifikate als BASE64-kodiertes DER.
        /// </summary>
        public string GetSerializedData()
        {
            JObject dep = new JObject
            {
                ["Belege-Gruppe"] = new JArray(Beleggruppen.Select(g => new JObject
                {
                    ["Signaturzertifikat"] = Der(g.Signaturzertifikat),
                    ["Zertifizierungsstellen"] = new JArray(g.Zertifizierungstellen.Select(Der)),
                    ["Belege-kompakt"] = new JArray(g.BelegeKompakt)
                }))
            };
            return dep.ToString(Formatting.Indented);
        }

        /// <summary>Entfernt die PEM-Kopf- und Fußzeilen und Zeilenumbrüche.</summary>
        private static string Der(string pem)
        {
            return string.Concat((pem ?? "").Split('\n').Select(z => z.Trim()).Where(z => !z.StartsWith("-----", StringComparison.Ordinal)));
        }
    }

    /// <summary>
    /// Belege, die mit einem Signaturzertifikat signiert wurden, mit den Zertifikaten der Zertifizierungsstellen.
    /// </summary>
    public class Beleggruppe
    {
        public string Signaturzertifikat { get; set; }
        public List<string> Zertifizierungstellen { get; } = new List<string>();
        public List<string> BelegeKompakt { get; } = new List<string>();
    }
}
