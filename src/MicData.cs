// A sound request sent with PLAY_BGM or PLAY_EFFECT: clip name under Resources/sound and loop flag.
public class MicData
{
    public string path;
    public bool loop;

    public MicData()
    {
    }

    public MicData(string path, bool loop)
    {
        this.path = path;
        this.loop = loop;
    }
}
