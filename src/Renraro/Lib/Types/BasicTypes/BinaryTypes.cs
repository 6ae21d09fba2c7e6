namespace Renraro.Lib.Types.BasicTypes
{
	/// <summary>Which variant of a binary is stored.</summary>
	public enum BinaryVariantState { Original }

	/// <summary>What a binary holds.</summary>
	public enum BinaryDataType { File }

	/// <summary>How a save went.</summary>
	public enum ProgressUpdateState { Done, Error }
}
