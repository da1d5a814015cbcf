namespace VELSATO.Files
{
	/// <summary>
	/// Kind of a file held in an ANFileCryptContainer.
	/// </summary>
	public enum FileType
	{
		Unknown
	}
}
