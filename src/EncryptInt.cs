/// <summary>
/// An int the game keeps through this class so that it can be held encoded in memory; here it is held plain.
/// </summary>
public class EncryptInt
{
	private int m_iValue;

	public int encValue
	{
		get { return m_iValue; }
		set { m_iValue = value; }
	}
}
