namespace Library {
	// ---------------------------------------------------------------------
	public enum FormSizeMode : int {
		Min = 0,
		Max = 1,
		// The factor is the share of the way from the minimum size to the maximum.
		Ratio = 2,
		}
	public enum MyImageFormat : int {
		BMP = 0,
		GIF = 1,
		JPEG = 2,
		TIFF = 3,
		}
	/// <summary>
	/// Auto is -1 so it stays apart from the concrete choices None and LZW.
	/// </summary>
	public enum ResCompress : int {
		Auto = -1,
		None = 0,
		LZW = 1,
		}
	/// <summary>
	/// Receives a percentage; the bool return lets the caller signal whether to continue.
	/// </summary>
	public delegate bool ResFileProgress(int Percent);
	public enum WindowSizeMode : int {
		Min = 0,
		Max = 1,
		Auto = Min,
		Up = Min,
		Multiply = Max,
		Ratio = Max,
		}
	/// <summary>
	/// Where a product gets its profile and calculations: None from its own files, Service (also
	/// called Enable) from the web service.
	/// </summary>
	public enum ProxyMode : int {
		None = 0,
		Service = 1,
		Enable = Service,
		}
	/// <summary>
	/// Each mode adds a permission to the previous: read, then write, then write with creation.
	/// </summary>
	public enum WorkRegMode : int {
		ReadOnly = 0,
		Write = 1,
		WriteCreate = 2,
		WriteOnly = Write,
		}
	public enum WorkRegState : int {
		Close = 0,
		Open = 1,
		OpenToPath = 2,
		}
	public enum WorkRegType : int {
		User = 0,
		Machine = 1,
		IgnoreUpgrade = User,
		}
	}
