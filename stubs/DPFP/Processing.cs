// Stand-in for the DigitalPersona fingerprint SDK (DPFP): samples, feature extraction, enrolment
// templates and verification. A sample is a list of minutiae "x,y,angle"; a template holds the
// minutiae found in most of the enrolment samples; verification aligns a sample's minutiae with
// a template's (a finger laid on shifted) and counts the ones that meet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DPFP.Capture;

namespace DPFP
{
    public class Sample
    {
        internal readonly string Data;
        internal Sample(string data) { Data = data; }
    }

    internal struct Minutia
    {
        public int X, Y, A;

        public bool Meets(Minutia other, int dx, int dy)
        {
            int ex = X + dx - other.X, ey = Y + dy - other.Y, ea = Math.Abs(A - other.A) % 360;
            return ex * ex + ey * ey <= 64 && Math.Min(ea, 360 - ea) <= 20;
        }

        /// <summary>The number of a's minutiae that meet one of b's (each of b's once) when a is moved by (dx, dy).</summary>
        public static int Count(Minutia[] a, Minutia[] b, int dx, int dy, int[] pairs)
        {
            bool[] used = new bool[b.Length];
            int count = 0;
            for (int i = 0; i < a.Length; i++)
            {
                if (pairs != null) pairs[i] = -1;
                for (int j = 0; j < b.Length; j++)
                    if (!used[j] && a[i].Meets(b[j], dx, dy))
                    {
                        used[j] = true;
                        if (pairs != null) pairs[i] = j;
                        count++;
                        break;
                    }
            }
            return count;
        }

        /// <summary>Tries each shift that lays one of a's minutiae on one of b's and keeps the best.</summary>
        public static int Align(Minutia[] a, Minutia[] b, out int dx, out int dy)
        {
            dx = dy = 0;
            int best = Count(a, b, 0, 0, null);
            foreach (Minutia p in a)
                foreach (Minutia q in b)
                {
                    int n = p.Meets(q, q.X - p.X, q.Y - p.Y) ? Count(a, b, q.X - p.X, q.Y - p.Y, null) : 0;
                    if (n > best) { best = n; dx = q.X - p.X; dy = q.Y - p.Y; }
                }
            return best;
        }

        /// <summary>Share of both sets that met (0 to 1).</summary>
        public static double Score(Minutia[] a, Minutia[] b)
        {
            int dx, dy;
            return a.Length + b.Length == 0 ? 0 : 2.0 * Align(a, b, out dx, out dy) / (a.Length + b.Length);
        }
    }

    public class FeatureSet
    {
        internal readonly Minutia[] Minutiae;
        internal FeatureSet(Minutia[] minutiae) { Minutiae = minutiae; }
    }

    public class Template
    {
        internal readonly Minutia[] Minutiae;
        internal Template(Minutia[] minutiae) { Minutiae = minutiae; }

        /// <summary>Reads the bytes of Bytes; throws InvalidDataException for anything else.</summary>
        public Template(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                if (new string(reader.ReadChars(4)) != "DPT1") throw new InvalidDataException("Not a fingerprint template");
                Minutiae = new Minutia[reader.ReadUInt16()];
                for (int i = 0; i < Minutiae.Length; i++)
                    Minutiae[i] = new Minutia { X = reader.ReadInt16(), Y = reader.ReadInt16(), A = reader.ReadInt16() };
            }
            catch (EndOfStreamException)
            {
                throw new InvalidDataException("The fingerprint template is cut short");
            }
        }

        public byte[] Bytes
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write("DPT1".ToCharArray());
                writer.Write((ushort)Minutiae.Length);
                foreach (Minutia m in Minutiae)
                {
                    writer.Write((short)m.X);
                    writer.Write((short)m.Y);
                    writer.Write((short)m.A);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}

namespace DPFP.Processing
{
    public class FeatureExtraction
    {
        public const int MinimumFeatures = 8;

        /// <summary>Null with the reason in feedback when the sample cannot be read or has too few minutiae.</summary>
        public FeatureSet CreateFeatureSet(Sample sample, out CaptureFeedback feedback)
        {
            List<Minutia> minutiae = new List<Minutia>();
            foreach (string item in sample.Data.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] v = item.Split(',');
                int x, y, a;
                if (v.Length != 3 || !int.TryParse(v[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x)
                    || !int.TryParse(v[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y)
                    || !int.TryParse(v[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out a))
                {
                    feedback = CaptureFeedback.Unreadable;
                    return null;
                }
                minutiae.Add(new Minutia { X = x, Y = y, A = ((a % 360) + 360) % 360 });
            }
            feedback = minutiae.Count < MinimumFeatures ? CaptureFeedback.NotEnoughFeatures : CaptureFeedback.Good;
            return feedback == CaptureFeedback.Good ? new FeatureSet(minutiae.ToArray()) : null;
        }
    }

    /// <summary>Takes four feature sets of one finger; a set that does not meet the first fails the enrolment.</summary>
    public class Enrollment
    {
        public enum Status { Insufficient, Ready, Failed }

        const int Needed = 4;
        readonly List<Minutia[]> sets = new List<Minutia[]>();

        public Status TemplateStatus { get; private set; }
        public Template Template { get; private set; }
        public int FeaturesNeeded { get { return TemplateStatus == Status.Insufficient ? Needed - sets.Count : 0; } }

        public void AddFeatures(FeatureSet features)
        {
            if (TemplateStatus != Status.Insufficient) throw new InvalidOperationException("The enrolment is " + TemplateStatus + "; clear it first");
            if (sets.Count > 0 && Minutia.Score(features.Minutiae, sets[0]) < DPFP.Verification.Verification.Threshold)
            {
                TemplateStatus = Status.Failed;
                return;
            }
            sets.Add(features.Minutiae);
            if (sets.Count < Needed) return;
            // A minutia of the first set is kept, averaged (angles as turns from it), where at least two of
            // the others hold it.
            Minutia[] first = sets[0];
            int[] sum = new int[first.Length * 3], seen = new int[first.Length];
            foreach (Minutia[] set in sets.Skip(1))
            {
                int dx, dy;
                int[] pairs = new int[set.Length];
                Minutia.Align(set, first, out dx, out dy);
                Minutia.Count(set, first, dx, dy, pairs);
                for (int i = 0; i < set.Length; i++)
                    if (pairs[i] >= 0)
                    {
                        seen[pairs[i]]++;
                        sum[pairs[i] * 3] += set[i].X + dx;
                        sum[pairs[i] * 3 + 1] += set[i].Y + dy;
                        sum[pairs[i] * 3 + 2] += (set[i].A - first[pairs[i]].A + 540) % 360 - 180;
                    }
            }
            Minutia[] kept = Enumerable.Range(0, first.Length).Where(i => seen[i] >= 2).Select(i => new Minutia
            {
                X = (first[i].X + sum[i * 3]) / (seen[i] + 1),
                Y = (first[i].Y + sum[i * 3 + 1]) / (seen[i] + 1),
                A = (first[i].A + sum[i * 3 + 2] / (seen[i] + 1) + 360) % 360,
            }).ToArray();
            TemplateStatus = kept.Length < FeatureExtraction.MinimumFeatures ? Status.Failed : Status.Ready;
            Template = TemplateStatus == Status.Ready ? new Template(kept) : null;
        }

        public void Clear()
        {
            sets.Clear();
            Template = null;
            TemplateStatus = Status.Insufficient;
        }
    }
}

namespace DPFP.Verification
{
    public class Verification
    {
        /// <summary>The share of minutiae that must meet.</summary>
        public const double Threshold = 0.6;

        public bool Verify(FeatureSet features, Template template)
        {
            return Minutia.Score(features.Minutiae, template.Minutiae) >= Threshold;
        }
    }
}
