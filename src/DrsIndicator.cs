/// <summary>
/// The DRS lamp: the same indicator as KersIndicator, switched by DRS.
/// </summary>
public class DrsIndicator : KersIndicator
{
    public void setDrsActivated(bool activated)
    {
        setKersActivated(activated);
    }
}
