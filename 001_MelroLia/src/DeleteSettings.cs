/*
 * Holds two options: whether deletion goes to the recycle bin or is permanent, and whether an
 * emptied parent directory is removed as well.
 */
namespace MelroLia;
public class DeleteSettings
{
	public enum DeleteTypes
	{
		SendToRecycleBin,
		DeletePermanently
	}

	private DeleteTypes _DeleteType;

	private bool _DeleteParentDirectoryIfEmpty;

	public DeleteTypes DeleteType
	{
		get
		{
			return _DeleteType;
		}
		set
		{
			_DeleteType = value;
		}
	}

	public bool DeleteParentDirectoryIfEmpty
	{
		get
		{
			return _DeleteParentDirectoryIfEmpty;
		}
		set
		{
			_DeleteParentDirectoryIfEmpty = value;
		}
	}
}
