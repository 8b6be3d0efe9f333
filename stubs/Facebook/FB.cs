// Analytics stand-in for the Facebook SDK: records each purchase logged.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static List<float> purchases = new List<float>();
        public static void LogPurchase(float priceAmount, string priceCurrency) => purchases.Add(priceAmount);
    }
}
