using System.Text;

namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	///   Taxonomy defines a contained hierarchy. This is most frequently used to categorize a game or feature,
	///   organize experiments, define an elements placement in the UI, and for abuse monitoring.
	/// </summary>
	public class Taxonomy
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Wellezo.Dravalin.Services.Track.Taxonomy"/> class.
		/// </summary>
		/// <param name="kingdom">Kingdom.</param>
		/// <param name="phylum">Phylum.</param>
		/// <param name="clazz">Clazz.</param>
		/// <param name="family">Family.</param>
		/// <param name="genus">Genus.</param>
		public Taxonomy(string kingdom = null, string phylum = null, string clazz = null, string family = null, string genus = null)
		{
			// Every level is optional. ToString and GetHashCode both skip a null level.
			this.Kingdom	= kingdom;
			this.Phylum 	= phylum;
			this.Class 		= clazz;
			this.Family 	= family;
			this.Genus 		= genus;
		}

		/// <summary>
		/// Gets the kingdom.
		/// </summary>
		/// <value>The kingdom.</value>
		public string Kingdom { get; private set; }


		/// <summary>
		/// Gets the phylum.
		/// </summary>
		/// <value>The phylum.</value>
		public string Phylum { get; private set; }


		/// <summary>
		/// Gets the class.
		/// </summary>
		/// <value>The class.</value>
		public string Class { get; private set; }

		/// <summary>
		/// Gets the family.
		/// </summary>
		/// <value>The family.</value>
		public string Family { get; private set; }


		/// <summary>
		/// Gets the genus.
		/// </summary>
		/// <value>The genus.</value>
		public string Genus { get; private set; }

		/// <summary>
		/// Levels appear in fixed order, comma-separated, with nulls left out. Taxonomy("a", null,
		/// "c") gives "Kingdom = a, Class = c", and all nulls give an empty string.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();

			if (this.Kingdom != null) {
				builder.Append("Kingdom = ").Append(this.Kingdom);
			}

			if (this.Phylum != null) {
				// The separator is added only when something already precedes it.
				builder.Append(builder.Length == 0 ? string.Empty : ", ").Append("Phylum = ").Append(this.Phylum);
			}

			if (this.Class != null) {
				builder.Append(builder.Length == 0 ? string.Empty : ", ").Append("Class = ").Append(this.Class);
			}

			if (this.Family != null) {
				builder.Append(builder.Length == 0 ? string.Empty : ", ").Append("Family = ").Append(this.Family);
			}

			if (this.Genus != null) {
				builder.Append(builder.Length == 0 ? string.Empty : ", ").Append("Genus = ").Append(this.Genus);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Subclasses pass the is check. Strings compare ordinally, and two null levels count as
		/// equal.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null || !(obj is Taxonomy)) {
				return false;
			}

			Taxonomy other = (Taxonomy)obj;

			return 	Kingdom == other.Kingdom && 
				Phylum == other.Phylum && 
				Class == other.Class && 
				Family == other.Family && 
				Genus == other.Genus;
		}

		/// <summary>
		/// Equal taxonomies hash equally because each non-null level XORs in its rotated string
		/// hash.
		/// </summary>
		public override int GetHashCode() {
			int hashCode = 0;

			if (Kingdom != null) {
				hashCode ^= RotateBits(Kingdom.GetHashCode(), 2);
			}
			if (Phylum != null) {
				hashCode ^= RotateBits(Phylum.GetHashCode(), 2);
			}
			if (Class != null) {
				hashCode ^= RotateBits(Class.GetHashCode(), 2);
			}
			if (Family != null) {
				hashCode ^= RotateBits(Family.GetHashCode(), 2);
			}
			if (Genus != null) {
				hashCode ^= RotateBits(Genus.GetHashCode(), 2);
			}

			return hashCode;
		}

		private int RotateBits(int val, int count)
		{
			// Rotates left by count; with 2, 0x40000001 becomes 0x00000005. The mask drops the
			// sign bits that >> copies in for negative values.
			return (val << count) | ((val >> (32 - count)) & (0x00000001 << count) - 1);
			
		}
	}

	public class AnalyticsFlowResponse
	{
		public AnalyticsFlowResponse ()
		{
		}

		public string AnalyticsFlow { get; set; }

		public bool IsSandbox { get; set; }

		public override bool Equals (object obj)
		{
			if (obj == null || !(obj is AnalyticsFlowResponse)) {
				return false;
			}
	
			AnalyticsFlowResponse other = (AnalyticsFlowResponse)obj;
	
			return 
				AnalyticsFlow == other.AnalyticsFlow &&
				IsSandbox == other.IsSandbox;
				
		}

		public override int GetHashCode ()
		{
			int hashCode = 0;

			if (AnalyticsFlow != null) {
				hashCode ^= RotateBits (AnalyticsFlow.GetHashCode (), 2);
			}

			// A bool hashes to 1 or 0, so true XORs in 4 after the rotation.
			hashCode ^= RotateBits (IsSandbox.GetHashCode (), 2);

			return hashCode;
		}

		private static int RotateBits (int val, int count)
		{
			return (val << count) | ((val >> (32 - count)) & (0x00000001 << count) - 1);
		}

		public override string ToString ()
		{
         var builder = new StringBuilder();
         if (this.AnalyticsFlow != null) {
            builder.Append("AnalyticsFlow = ").Append(this.AnalyticsFlow);
         }

         // IsSandbox is always written, giving "IsSandbox = False" alone when AnalyticsFlow is
         // null.
         builder.Append(builder.Length == 0 ? string.Empty : ", ").Append("IsSandbox = ").Append(this.IsSandbox);

         return builder.ToString();
		}
	}
}
