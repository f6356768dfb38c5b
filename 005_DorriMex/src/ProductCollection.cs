/*
 * Holds registered products in a thread-safe dictionary and hands DorriMex the set to process.
 * Products are stored by HashKey(true), so one product registered by different callers is kept
 * once per caller. UniqueProducts collapses them by HashKey(false) to one entry per download
 * folder.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace DorriMex
{
    internal static class ProductCollection
    {
        private static ConcurrentDictionary<string, Product> m_products = new ConcurrentDictionary<string, Product>();

        public static Product[] UniqueProducts
        {
            get
            {
                Dictionary<string,Product> results = new Dictionary<string,Product>();
                foreach (var product in m_products.Values)
                {
                    string key = product.HashKey(false);
                    // When several entries share a key, the one enumerated last wins.
                    // ConcurrentDictionary gives no order, so which caller's copy survives is not
                    // fixed.
                    results[key] = product;
                }
                return results.Values.ToArray();
            }
        }


        /// <summary>
        /// Registers a product profile. Profiles with the same key will replace the former profile.
        /// </summary>
        public static void Register(Product product)
        {
            StringBuilder resultsBuilder = new StringBuilder();
            if (!product.IsValid(resultsBuilder))
            {
                Log.Error("ProductCollection.Register called with invalid product: " + resultsBuilder.ToString());
                return;
            }

            product = product.Clone() as Product;
            string productHashKey = product.HashKey(true);
            m_products[productHashKey] = product;
            Program.m_service.StartDownloadLoop();
        }
    }
}
