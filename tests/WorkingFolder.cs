using System;
using System.IO;
using UnityEditor;
using Xunit;

// The tests share the stand-in's static state (the scene, the windows, the working folder).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Each test starts afresh in a temporary working folder, where the files go.
	public abstract class WorkingFolder : IDisposable
	{
		private readonly string previous = Directory.GetCurrentDirectory();
		protected readonly string folder = Directory.CreateTempSubdirectory("tubes").FullName;

		protected WorkingFolder()
		{
			Directory.SetCurrentDirectory(folder);
			EditorHost.Reset();
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(previous);
			Directory.Delete(folder, true);
		}
	}
}
