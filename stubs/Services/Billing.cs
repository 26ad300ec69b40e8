// Stands in for app-store billing (the phone store's in-app purchases), a plain stand-in: no store is reached here.
// Every purchase answers "not paid" unless a test's own call has set the answer to paid; the game never sets it,
// so nothing is granted without a purchase.
using System;

public static class AppStoreBilling
{
    static bool paidAnswer;

    // For tests only: what the following purchases answer (true: paid).
    public static void SetPaidForTest(bool paid)
    {
        paidAnswer = paid;
    }

    // Back to "not paid".
    public static void Reset()
    {
        paidAnswer = false;
    }

    // Asks the store to sell the product sku; onResult(sku, paid) is called once, at once.
    public static void Purchase(string sku, Action<string, bool> onResult)
    {
        onResult(sku, paidAnswer);
    }
}
