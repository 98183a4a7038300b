namespace AbbyyOcr {
	/// <summary>
	/// Order ranges from the most output (DEBUG) to none.
	/// </summary>
	public enum AbbyyOcrAPILogLevel {ABBYYOCR_API_DEBUG, ABBYYOCR_API_ERROR, ABBYYOCR_API_NONE}
	/// <summary>
	/// OK is the first member and so the enum's default value. The other members mark failures such
	/// as no pen, not initialized, or a version mismatch.
	/// </summary>
	public enum AbbyyOcrAPIStatus {ABBYYOCR_API_OK, ABBYYOCR_API_FAIL, ABBYYOCR_API_NOPEN, ABBYYOCR_API_NOTINITIALIZED, ABBYYOCR_API_VERSION_ERR}

	/// <summary>General delegate</summary>
	public delegate void GenDelegate();
	/// <summary>A delegate for getting recognized text from ABBYY Engine</summary>
	public delegate void TextScanned(string text);

	/// <summary>
	/// All API must implement this Interface
	/// </summary>
	public interface IAbbyyFREngine {
		/// <summary>Event is raised when ABBYY Engine has recognized a text, event "sends" recognized text to the event handler.</summary>
		event TextScanned textScannedEvent;

		/// <summary>
		/// Returns true if Initialized
		/// </summary>
		bool IsInitialized();

		/// <summary>
		/// Initaliaze the ABBYY Engine
		/// </summary>
		void Initialize();
		/// <summary>
		/// UnInitalize
		/// </summary>
		void UnInitialize();

		/// <summary>
		/// Set the Language
		/// </summary>
		void SetLanguage(string language);
		/// <summary>
		/// Inits the loading of predefined ABBYY database
		/// </summary>
		/// <returns>true if successful</returns>
		bool InitLoadLibs();

		/// <summary>
		/// Loads the image from the file system and 'passes it' to ABBYY Engine for recogniztion.
		/// </summary>
		void RecognizeImageFromFile(string path);

		/// <summary>
		/// Removes any "junk chars" from text. (Ex. underscores)
		/// </summary>
		/// <returns>The clean text</returns>
		string RemoveJunkChar(string text);

		/// <summary>
		/// Sets the Log Level
		/// </summary>
		/// <param name="logLevel">Levels are: AbbyyOcrAPILogLevel.ABBYYOCR_API_DEBUG, AbbyyOcrAPILogLevel.ABBYYOCR_API_ERROR, AbbyyOcrAPILogLevel.ABBYYOCR_API_NONE</param>
		/// <returns>true if successful</returns>
		bool SetLogLevel(AbbyyOcrAPILogLevel logLevel);

		/// <summary>
		/// Sets the Path for the ABBYY Engine
		/// </summary>
		/// <param name="path">Path to the ABBYY directory</param>
		/// <returns>true if successful</returns>
		bool SetFREnginePath(string path);


	}

}
