/*
 * Caches shop data per store type from the server and keeps it current.
 * CheckShouldRefreshStoreData finds the types with an expired entry, and refreshNext requests them
 * one at a time before calling back.
 */
using System;
using System.Collections.Generic;

namespace DCCore.Logic
{
    /// <summary>The shops' data by store type, as the server last sent it.</summary>
    public class StoreManager : TMonoSingleton<StoreManager>
    {
        public enum StoreIDType
        {
            BlackMarket = 1,
            Friend_Random = 2,
            Guild_1 = 11,
            Guild_2 = 12,
            Guild_3 = 13
        }

        private Dictionary<StoreType, List<StoreInfo>> m_stores = new Dictionary<StoreType, List<StoreInfo>>();

        public void RequestShopData(StoreType storeType, Action<string> taskDone)
        {
            UserManager.Request<ShopDataRequest, ShopDataResult>(new ShopDataRequest { storeType = storeType.ToString() }, (result) => m_stores[storeType] = result.stores, taskDone);
        }

        public void RequestSummonStoreData(Action<string> taskDone)
        {
            RequestShopData(StoreType.kSummon, taskDone);
        }

        public void RequestPackageStoreData(Action<string> taskDone)
        {
            RequestShopData(StoreType.kPackage, taskDone);
        }

        public StoreInfo GetStoreInfoData(StoreType storeType, StoreIDType storeIdType)
        {
            List<StoreInfo> stores;
            // Returns null when that type was never fetched or when no entry's storeId equals the
            // enum's number. For example, Guild_2 matches storeId 12.
            return m_stores.TryGetValue(storeType, out stores) ? stores.Find((info) => info.storeId == (int)storeIdType) : null;
        }

        /// <summary>Requests again every shop whose refresh time has passed, then calls back.</summary>
        public void CheckShouldRefreshStoreData(Action taskDone)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var staleTypes = new List<StoreType>();
            foreach (var pair in m_stores)
            {
                // One expired entry marks the whole type: with now at 1000 and refresh times of
                // 1200 and 990, the type is requested again. The types are collected first, before
                // any request, so the dictionary is not written while it is being enumerated.
                if (pair.Value.Exists((info) => info.refreshTimestamp <= now))
                    staleTypes.Add(pair.Key);
            }
            refreshNext(staleTypes, taskDone);
        }

        private void refreshNext(List<StoreType> storeTypes, Action taskDone)
        {
            if (storeTypes.Count == 0)
            {
                taskDone();
                return;
            }
            StoreType storeType = storeTypes[0];
            storeTypes.RemoveAt(0);
            // The next request starts only after the previous one reports. Its error is ignored,
            // so one failed shop does not stop the rest, and an empty list calls back at once.
            RequestShopData(storeType, (error) => refreshNext(storeTypes, taskDone));
        }
    }
}
