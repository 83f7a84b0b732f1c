// A panel on the back-key stack of LayerOderManager.
public interface LayerOderInterface
{
    void OnBack();
}
