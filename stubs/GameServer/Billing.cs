// Stand-in for the game's PHP server: the billing service that takes rupiah payments is not
// rebuilt, so this stand-in never collects a payment and always answers unpaid.

public class Billing
{
    public bool IsPaid(int userId, int itemId, int priceRupiah)
    {
        return false;
    }
}
