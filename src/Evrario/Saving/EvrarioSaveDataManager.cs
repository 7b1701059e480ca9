/*
 * The framework's save manager: the save data with the framework's own buckets, and cloud save.
 * Each bucket that allows it goes to the server as a GameStorage under the bucket's key, and the
 * server's copy comes back into the buckets when a known player starts the game.
 */
using System;
using System.Collections;
using Core.Utils;
using EvrarioObjects;
using EvrarioRequests;

namespace Evrario.Saving
{
    public class EvrarioSaveDataManager : SaveDataManager
    {
        protected override void CreateBuckets()
        {
            base.CreateBuckets();
            AddBucket(new BucketAnalyticsUAEvents());
            AddBucket(new BucketCrossPromotion());
        }

        public override void LoadFromServer(Action finishLoadCallback = null)
        {
            Storage.GetStorage(new BaseOptions(), (Hashtable error) =>
            {
                if (finishLoadCallback != null)
                    finishLoadCallback();
            }, (ResponseObjectHandler response) =>
            {
                for (int i = 0; i < response.GetNumHits(); i++)
                {
                    GameStorage storage = response.GetHitFromIndex<GameStorage>(i);
                    HandleBucketServerData(storage.data ?? new Hashtable(), storage.storageKey);
                }
                if (finishLoadCallback != null)
                    finishLoadCallback();
            });
        }

        protected override void SaveToServer()
        {
            foreach (BucketBase bucket in m_buckets)
            {
                if (!bucket.GetAllowsCloudSave())
                    continue;

                GameStorage storage = new GameStorage { storageKey = bucket.GetBucketKey(), data = new Hashtable(bucket.GetData()) };
                Storage.SaveStorage(new BaseOptions(), storage, null, null);
            }
        }
    }
}
