// A tip banner: its text and mode (2 = task complete).
public class TipInfo
{
    public string txt;
    public int mode;
}
