// What a BuySurePanel offers: BuyType 2 is the aim assist.
public class BuyData
{
    public int BuyType;
    public int id;
    public int price;
}
