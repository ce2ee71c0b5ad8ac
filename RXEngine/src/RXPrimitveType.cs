namespace RXEngine
{
	/// <summary>
	/// How vertices are assembled; None means no primitive.
	/// </summary>
	public enum RXPrimitveType
	{
        None,
		Points,
		Lines,
		Triangles
	}
}
