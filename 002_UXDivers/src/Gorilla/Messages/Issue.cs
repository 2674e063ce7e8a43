namespace UXDivers.Gorilla
{
	/// <summary>
	/// Where an issue is: the file and, when known, its line and column (1-based, 0 when unknown).
	/// </summary>
	public class Position
	{
		public string file;
		public int line;
		public int column;

		public override bool Equals(object obj)
		{
			var other = obj as Position;
			return other != null && file == other.file && line == other.line && column == other.column;
		}

		public override int GetHashCode()
		{
			return (file?.GetHashCode() ?? 0) ^ line ^ (column << 16);
		}
	}

	/// <summary>
	/// An error or warning found by the server or by the player. Two issues are equal when they
	/// say the same thing about the same place; the stamps (server run, target and sample data
	/// ids) do not count.
	/// </summary>
	public class Issue
	{
		public string summary;
		public string message;
		public string area;
		public string scope;
		public Position position;
		public long serverStartTime;
		public int targetId;
		public int sampleDataId;

		public override bool Equals(object obj)
		{
			var other = obj as Issue;
			return other != null && summary == other.summary && message == other.message &&
				area == other.area && scope == other.scope && Equals(position, other.position);
		}

		public override int GetHashCode()
		{
			return (summary?.GetHashCode() ?? 0) ^ (area?.GetHashCode() ?? 0);
		}

		public override string ToString()
		{
			return position == null ? summary : string.Format("{0} ({1}:{2})", summary, System.IO.Path.GetFileName(position.file), position.line);
		}
	}
}
