// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Storage.StorageContainer, which MonoGame lacks.
// Not the real storage API: a plain folder on disk, with only the member that the library calls.
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
	public class StorageContainer
	{
		private readonly string m_folder;

		public StorageContainer(string _folder)
		{
			m_folder = _folder;
		}

		/// <summary>
		/// Opens a file of the container; the name is relative to its folder.
		/// </summary>
		public Stream OpenFile(string _file, FileMode _mode)
		{
			return File.Open(Path.Combine(m_folder, _file), _mode);
		}
	}
}
