// Stand-in for the store's billing service: there is no store here, so every product answers unpaid,
// except one that a test has marked paid with SetPaidForTest.
using System.Collections.Generic;

public static class BillingStandIn
{
    static readonly HashSet<string> _paidProducts = new HashSet<string>();

    // Asked by the game on a purchase or a restore.
    public static bool IsPaid(string productId)
    {
        lock (_paidProducts)
        {
            return productId != null && _paidProducts.Contains(productId);
        }
    }

    // Test hook: from now on the store answers paid for this product.
    public static void SetPaidForTest(string productId)
    {
        lock (_paidProducts)
        {
            _paidProducts.Add(productId);
        }
    }

    // Test hook: every product answers unpaid again.
    public static void ClearForTest()
    {
        lock (_paidProducts)
        {
            _paidProducts.Clear();
        }
    }
}
