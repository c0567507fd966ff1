/*
 * Wraps file-system work for a COM client. It shows modal dialogs that return the chosen path or
 * an empty string. It compresses a file in place into an encrypted BZIP archive, and
 * DecompressFile extracts it back. It watches one folder and raises FileCreatedEventHandler once a
 * new file is unlocked. It also lists a folder's files for index-based reads and computes MD5 hex
 * hashes. State shared across calls: FolderWatcher (WatchFolder, Dispose), files (FindFiles must
 * run before GetFilename) and HashCalcStringBuilder (filled by AddStringPortionForHash, emptied by
 * CalculateHash).
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using ComponentAce.Compression.Archiver;
using ComponentAce.Compression.FlexCompress;


namespace Briradex.DynamicRetail {
	/// <summary>
	/// Exposed to COM with no generated class interface, so clients reach it through IFileSystem
	/// and receive events declared by IFileSystemEvents.
	/// </summary>
	[
	ClassInterface( ClassInterfaceType.None ),
	Guid( "ABE236DF-2D88-4000-B0D3-E8478BCE49FF" ),
	ComSourceInterfaces( typeof( IFileSystemEvents ) ),
	ComVisible( true )
	]
	public class FileSystem : IFileSystem, IDisposable {
		#region Events

		/// <summary>
		/// Raised with the new file's name relative to the watched folder, on the watcher's
		/// callback thread rather than the UI thread.
		/// </summary>
		public event FileCreatedEventHandler FileCreatedEventHandler;
		#endregion
		
		#region Members
		
		/// <summary>
		/// One watcher reused by every WatchFolder call, so watching a new folder replaces the old
		/// one.
		/// </summary>
		private FileSystemWatcher		FolderWatcher	= new FileSystemWatcher();
		/// <summary>
		/// Null until FindFiles runs, so GetFilename called first throws NullReferenceException.
		/// </summary>
		private string[]				files;
		private System.Text.StringBuilder HashCalcStringBuilder = new System.Text.StringBuilder(1024);

		#endregion

		#region Constructor

		public FileSystem() {
		}

		/// <summary>
		/// The finalizer passes false, so SuppressFinalize is skipped on that path.
		/// </summary>
		~FileSystem() {
			this.Dispose(false);
		}
		
		
		public void Dispose() {
			this.Dispose(true);
		}

		protected virtual void Dispose(bool disposing) {
			this.FolderWatcher.Dispose();
				
			if( disposing )
				GC.SuppressFinalize(this);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Any dialog result other than OK yields an empty string rather than the name passed in.
		/// </summary>
		public string LookupOpenFileName( string currentFileName, string initialPath, string caption, string typeFilter ) {
			OpenFileDialog dialog = new OpenFileDialog();

			dialog.Multiselect		= false;
			dialog.Title			= caption;
			dialog.FileName			= currentFileName;
			dialog.Filter			= typeFilter;

			if( dialog.ShowDialog() == DialogResult.OK ) currentFileName = dialog.FileName;
			else currentFileName = "";

			return currentFileName;
		}


		public string LookupSaveFileName( string currentFileName, string initialPath, string caption, string typeFilter ) {
			SaveFileDialog dialog = new SaveFileDialog();

			dialog.Title			= caption;
			dialog.FileName			= currentFileName;
			dialog.Filter			= typeFilter;

			if( dialog.ShowDialog() == DialogResult.OK ) currentFileName = dialog.FileName;
			else currentFileName = "";

			return currentFileName;
		}


		public string LookupFolderName( string currentFolderName, string description ) {
			FolderBrowserDialog dialog = new FolderBrowserDialog();

			dialog.ShowNewFolderButton	= true;
			dialog.Description			= description;
			dialog.SelectedPath			= currentFolderName;

			if( dialog.ShowDialog() == DialogResult.OK ) currentFolderName = dialog.SelectedPath;
			else currentFolderName = "";

			return currentFolderName;
		}


		/// <summary>
		/// Writes the archive under a temporary name, then deletes the source and moves the archive
		/// into its place. The caller's path then names a single entry that carries the file's own
		/// name and no folder.
		/// </summary>
		public bool CompressFile( ref string fileName, string secretKey, out int uncompressedSize, out int compressedSize, out double checkSum ) {
			uncompressedSize	= 0;
			compressedSize		= 0;
			checkSum			= 0;
				
			try {
				FlexCompress flexCompressor = new FlexCompress();
				ArchiverOptions archiverOptions = new ArchiverOptions();
					
				archiverOptions.StorePath	= StorePathMode.NoPath;
				archiverOptions.Overwrite	= OverwriteMode.Always;
					
				flexCompressor.Options		= archiverOptions;
				flexCompressor.FileName		= Path.GetTempFileName();

				// Removes the zero-byte file GetTempFileName creates, keeping only its unique name
				// for the new archive.
				File.Delete( flexCompressor.FileName );

				flexCompressor.OpenArchive( FileMode.Create, FileAccess.ReadWrite, FileShare.None );

				// Password and algorithms are set before AddFiles so they apply to the entry being
				// added.
				flexCompressor.Password		= secretKey;
					
				flexCompressor.CryptoAlgorithm		= CryptoAlgorithm.Rijndael_128;
				flexCompressor.CompressionAlgorithm	= CompressionAlgorithm.BZIP;
				flexCompressor.CompressionLevel		= CompressionLevel.Max;

				flexCompressor.AddFiles( fileName );

				ArchiveItem archiveItem = new ArchiveItem();
				flexCompressor.FindFirst( Path.GetFileName( fileName ), ref archiveItem );
				// A file over int.MaxValue bytes makes this checked cast throw OverflowException,
				// which none of the catches handles.
				uncompressedSize	= checked( (int)archiveItem.UncompressedSize );
				compressedSize		= checked( (int)archiveItem.CompressedSize );

				try {
					checkSum	= archiveItem.CRC;
				}
				catch( ArgumentException ) {
					checkSum	= 0.0;
				}

				// Closed before the move, since the archive was opened with FileShare.None.
				flexCompressor.CloseArchive();

				// If the move fails after this delete, false is returned and the compressed data
				// remains only at the temporary path.
				File.Delete( fileName );

				File.Move( flexCompressor.FileName, fileName );

				return true;
			}
			catch( ArchiverException exception ) {
				General.ShowExceptionMessage( exception );
				return false;
			}
			catch( IOException exception ) {
				General.ShowExceptionMessage( exception );
				return false;
			}
			catch( ArgumentException exception ) {
				General.ShowExceptionMessage( exception );
				return false;
			}
		}


		
		/// <summary>
		/// Extracts the archive's first entry next to it, deletes the archive and sets fileName to
		/// the extracted file's path.
		/// </summary>
		public bool DecompressFile( ref string fileName, string secretKey ) {
			if( String.IsNullOrEmpty( fileName ) ) return false;
 
			FlexCompress flexCompressor = new FlexCompress();

			try {
				flexCompressor.BaseDir	= Path.GetDirectoryName( fileName );
			}
			catch( ArgumentException exception ) {
				General.ShowExceptionMessage( exception );
				return false;
			}
			catch( PathTooLongException exception ) {
				General.ShowExceptionMessage( exception );
				return false;
			}

			flexCompressor.FileName = fileName;

			// Polls every 300 ms with no time limit while another process holds the file.
			while( FileIsLocked( fileName ) ) {
				Thread.Sleep( 300 );
			}

			ArchiveItem archiveItem = new ArchiveItem();
			// Closed also when opening or extracting fails (a missing or damaged archive, a wrong
			// key), so the archive is not left locked; the error is shown and gives false.
			// An entry that bears the archive's own name, as CompressFile writes it, cannot be
			// extracted over the open archive: it goes into a folder of its own and takes the
			// archive's place once the archive is deleted.
			string archiveDir = flexCompressor.BaseDir;
			try {
				flexCompressor.OpenArchive( FileMode.Open, FileAccess.Read, FileShare.None );
				
				// An empty key opens the archive without a password, for unencrypted archives.
				if ( !String.IsNullOrEmpty( secretKey ) ) {
					flexCompressor.Password				= secretKey;
					flexCompressor.CryptoAlgorithm		= CryptoAlgorithm.Rijndael_128;
				}
				
				// Only the first entry is read; for CompressFile's output that is the sole entry.
				flexCompressor.FindFirst( "*.*", ref archiveItem );
				if( String.Equals( archiveItem.FileName, Path.GetFileName( fileName ), StringComparison.OrdinalIgnoreCase ) )
					flexCompressor.BaseDir = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() ) ).FullName;
				flexCompressor.ExtractFiles( archiveItem.FileName );
			}
			catch( ArchiverException exception ) {
				// Removes the temporary folder made for a same-named entry, with whatever was
				// partly extracted into it.
				if( flexCompressor.BaseDir != archiveDir ) Directory.Delete( flexCompressor.BaseDir, true );
				General.ShowExceptionMessage( exception );
				return false;
			}
			catch( IOException exception ) {
				if( flexCompressor.BaseDir != archiveDir ) Directory.Delete( flexCompressor.BaseDir, true );
				General.ShowExceptionMessage( exception );
				return false;
			}
			finally {
				flexCompressor.CloseArchive();
			}
			
			try {			
				// The archive must go first, since the entry moved next takes its exact path.
				File.Delete( fileName );
				if( flexCompressor.BaseDir != archiveDir ) {
					File.Move( Path.Combine( flexCompressor.BaseDir, archiveItem.FileName ), Path.Combine( archiveDir, archiveItem.FileName ) );
					// Non-recursive delete; the folder is empty once its one entry has been moved
					// out.
					Directory.Delete( flexCompressor.BaseDir );
					flexCompressor.BaseDir = archiveDir;
				}
			}
			catch( ArgumentException exception ) {
				General.ShowExceptionMessage( exception );
				return false;
			}
			catch( IOException exception ) {
				General.ShowExceptionMessage( exception );
				return false;
			}

			// Example: compressing C:\data\a.txt leaves an entry named a.txt. It is extracted to a
			// temporary folder and moved back after the archive is deleted, so fileName ends as
			// C:\data\a.txt.
			fileName = flexCompressor.BaseDir + Path.DirectorySeparatorChar + archiveItem.FileName;
		
			return true;
		}


		public bool WatchFolder( string path ) {
			try {
				FolderWatcher.Path						= path;
				FolderWatcher.IncludeSubdirectories		= false;
				// 64 KB is the largest buffer the watcher accepts and lowers the chance of
				// overflow when many files appear at once.
				FolderWatcher.InternalBufferSize		= 65536;
				FolderWatcher.EnableRaisingEvents		= true;
				// Attached once, so watching another folder does not report each new file twice.
				FolderWatcher.Created					-= new FileSystemEventHandler( this.FolderWatcher_Created );
				FolderWatcher.Created					+= new FileSystemEventHandler( this.FolderWatcher_Created );

				return true;
			}
			catch( NullReferenceException ) {
				return false;
			}
		}


		/// <summary>
		/// Waits on the watcher's thread until the writer releases the file, then raises the event.
		/// With no subscriber the call throws NullReferenceException, which is swallowed and the
		/// notice dropped.
		/// </summary>
		private void FolderWatcher_Created( object sender, FileSystemEventArgs e ) {
			if( e.ChangeType == WatcherChangeTypes.Created && File.Exists( e.FullPath ) ) {
				try {
					while( FileIsLocked( e.FullPath ) ) {
						Thread.Sleep( 300 );
					}					

					FileCreatedEventHandler( e.Name );
				}
				catch( NullReferenceException ) {
				}
			}
		}


		/// <summary>
		/// An IOException counts as locked only while the file exists.
		/// </summary>
		private bool FileIsLocked( string fileName ) {
			// Opening for exclusive read-write fails while any other handle is open. A missing
			// file returns false, so both polling loops end if the file is deleted.
			bool isLocked = false;
			FileStream fileStream = null;
				
			try	{
				//Try to open the file with exclusive write access
				//to check if there are any other applications writing to the file
				fileStream = new FileStream( fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None );
			}
			catch( IOException ) {
				isLocked = File.Exists( fileName );
			}
			finally {
				if( fileStream != null )
					fileStream.Close();
			}

			return isLocked;
		}


		/// <summary>
		/// Returns true only for an existing file. Otherwise, such as for a folder path, path
		/// receives the whole input and fileName stays empty.
		/// </summary>
		public bool SplitFileName( string fullPath, out string path, out string fileName ) {
			path		= string.Empty;
			fileName	= string.Empty;

			if( string.IsNullOrEmpty( fullPath ) ) {
				return false;
			}

			if( File.Exists( fullPath ) ) {
				fileName	= Path.GetFileName( fullPath );
				path		= Path.GetDirectoryName(fullPath);

				return true;
			}

			path	= fullPath;

			return false;
		}


		
		public string CreateTempFilename() {
			return Path.GetTempFileName();
		}


		public int FindFiles( string folderName ) {
			if( string.IsNullOrEmpty( folderName ) ) {
				return 0;
			}

			// Top-level files only, each as a full path; an empty folderName returns 0 and keeps
			// the previous list.
			files	= Directory.GetFiles( folderName );

			return files.GetLength(0);
		}


		/// <summary>
		/// Valid indexes run from 0 to the last FindFiles count minus one; others throw
		/// IndexOutOfRangeException.
		/// </summary>
		public string GetFilename( int index ) {
			return files[ index ];
		}


		/// <summary>
		/// Writes a trailing separator back through the ref, so "C:\data" becomes "C:\data\".
		/// </summary>
		public bool FolderExists( ref string folderName ) {
			if( string.IsNullOrEmpty( folderName ) ) {
				return false;
			}

			if( folderName.EndsWith( Path.DirectorySeparatorChar.ToString() ) != true ) {
				folderName += Path.DirectorySeparatorChar;
			}

			return Directory.Exists( folderName );
		}


		/// <summary>
		/// True only when the folder was created here; an existing folder gives false.
		/// </summary>
		public bool CreateFolder( string folderName ) {			
			if( string.IsNullOrEmpty( folderName ) ) {
				return false;
			}

			if( FolderExists( ref folderName ) == false ) {
				Directory.CreateDirectory( folderName );

				return true;
			}

			return false;
		}


		/// <summary>
		/// Returns the MD5 of the file as a string value
		/// </summary>
		public string CalculateFileHash( string fileName ) {
			if ( File.Exists(fileName) ) {
				FileStream fileStream	= File.OpenRead(fileName);
				// Hashes the file's raw bytes and returns them as hex text via
				// DRLibClass.ToHexString; a missing file gives an empty string.
				string	fileHash	= DRLibClass.ToHexString(System.Security.Cryptography.MD5.Create().ComputeHash(fileStream));
				fileStream.Close();

				return fileHash;
			}

			return string.Empty;
		}


		public void	AddStringPortionForHash		( string portion ) {
			this.HashCalcStringBuilder.Append( portion );
		}

		public string CalculateHash ( ) {
			if ( this.HashCalcStringBuilder.Length > 0 ) {
				System.Security.Cryptography.MD5 hasher		= System.Security.Cryptography.MD5.Create();
				// Hashes the portions concatenated in append order. ASCII encoding turns any
				// non-ASCII character into '?' before hashing.
				byte[]	result	= hasher.ComputeHash( System.Text.Encoding.ASCII.GetBytes( this.HashCalcStringBuilder.ToString() ) );
				// The buffer is replaced so the next sequence of portions starts empty.
				this.HashCalcStringBuilder				= new System.Text.StringBuilder(1024);

				return DRLibClass.ToHexString(result);
			}

			return string.Empty;
		}


		//Good enough for font.ico, but don't expect much otherwise
		public bool ConvertImage( string fromFileName, string toFileName ) {
			// Loads any format GDI+ reads and writes a BMP; load or save failures propagate as
			// exceptions.
			Bitmap convertImage	= new Bitmap( fromFileName );
			convertImage.Save( toFileName, ImageFormat.Bmp );
			convertImage.Dispose();
			convertImage = null;

			return true;
		}

		/// <summary>
		/// SetResolution changes only the stored DPI, so the saved BMP keeps the source's pixel
		/// dimensions.
		/// </summary>
		public bool ConvertImage( string fromFileName, string toFileName, int newWidth, int newHeight ) {
			Bitmap convertImage	= new Bitmap( fromFileName );

			//Calculate a new height value to preserve the Aspect ratio
			if( newHeight <= 0 ) {
				newHeight = System.Convert.ToInt16( checked( convertImage.Height / convertImage.Width * newWidth ) );
			}


			convertImage.SetResolution( convertImage.HorizontalResolution / newWidth * convertImage.Width, convertImage.VerticalResolution * convertImage.Width / newWidth );
			convertImage.Save( toFileName, ImageFormat.Bmp );
			convertImage.Dispose();
			convertImage = null;

			return true;
		}

		#endregion
	}
}
