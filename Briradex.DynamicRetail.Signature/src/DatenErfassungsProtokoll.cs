using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briradex.DynamicRetail.Signature
{
    /// <summary>
    /// Datenerfassungsprotokoll (DEP) in the RKSV export format: one Beleggruppe per Signaturzertifikat.
    /// </summary>
    public class DatenErfassungsProtokoll
    {
        public List<Beleggruppe> Beleggruppen { get; } = new List<Beleggruppe>();

        /// <summary>
        /// Export format: {"Belege-Gruppe":[{"Signaturzertifikat", "Zertifizierungsstellen", "Belege-kompakt"}]},
        /// certificates as BASE64 encoded DER.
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

        /// <summary>Removes the PEM header and footer lines and the line breaks.</summary>
        private static string Der(string pem)
        {
            return string.Concat((pem ?? "").Split('\n').Select(z => z.Trim()).Where(z => !z.StartsWith("-----", StringComparison.Ordinal)));
        }
    }

    /// <summary>
    /// Belege signed with one Signaturzertifikat, with the certificates of the Zertifizierungsstellen.
    /// </summary>
    public class Beleggruppe
    {
        public string Signaturzertifikat { get; set; }
        public List<string> Zertifizierungstellen { get; } = new List<string>();
        public List<string> BelegeKompakt { get; } = new List<string>();
    }
}
