// Stand-in for PCLStorage: the app's local storage is a real folder, Environment.SpecialFolder.Personal
// (the data folder's Documents/ when started by the launcher); files and folders are real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
	/// <summary>
	/// PCLStorage also has GenerateUniqueName and FailIfExists; this stub has only these two
	/// options.
	/// </summary>
	public enum CreationCollisionOption { ReplaceExisting, OpenIfExists }

	public enum FileAccess { Read, ReadAndWrite }

	public interface IFile
	{
		Task<Stream> OpenAsync(FileAccess fileAccess);
	}

	public interface IFolder
	{
		Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
		Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
		Task<IFile> GetFileAsync(string name);
		Task<IList<IFile>> GetFilesAsync();
		Task DeleteAsync();
	}

	public class FileSystem
	{
		public static FileSystem Current { get; } = new FileSystem();

		public IFolder LocalStorage => new LocalFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
	}

	class LocalFile : IFile
	{
		public LocalFile(string path) { Path = path; }
		public string Path { get; }

		public Task<Stream> OpenAsync(FileAccess fileAccess)
		{
			Stream s = fileAccess == FileAccess.Read
				? new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read)
				: new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
			return Task.FromResult(s);
		}
	}

	class LocalFolder : IFolder
	{
		public LocalFolder(string path) { Path = path; }
		public string Path { get; }

		public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
		{
			var path = System.IO.Path.Combine(Path, desiredName);
			if (Directory.Exists(path))
			{
				if (option == CreationCollisionOption.ReplaceExisting) Directory.Delete(path, true);
			}
			Directory.CreateDirectory(path);
			return Task.FromResult<IFolder>(new LocalFolder(path));
		}

		public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
		{
			var path = System.IO.Path.Combine(Path, desiredName);
			Directory.CreateDirectory(Path);
			if (!File.Exists(path) || option == CreationCollisionOption.ReplaceExisting)
				File.WriteAllBytes(path, new byte[0]);
			return Task.FromResult<IFile>(new LocalFile(path));
		}

		public Task<IFile> GetFileAsync(string name)
		{
			var path = System.IO.Path.Combine(Path, name);
			if (!File.Exists(path)) throw new FileNotFoundException("File not found: " + path, path);
			return Task.FromResult<IFile>(new LocalFile(path));
		}

		public Task<IList<IFile>> GetFilesAsync()
		{
			IList<IFile> files = Directory.Exists(Path)
				? Directory.GetFiles(Path).OrderBy(f => f).Select(f => (IFile)new LocalFile(f)).ToList()
				: new List<IFile>();
			return Task.FromResult(files);
		}

		public Task DeleteAsync()
		{
			if (Directory.Exists(Path)) Directory.Delete(Path, true);
			return Task.CompletedTask;
		}
	}
}
