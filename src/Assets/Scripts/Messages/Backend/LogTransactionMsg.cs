/*
 * Defines the messages for logging a transaction. The request is built from a sender alone and
 * then filled through public string fields and a list of TransactionBundleItem entries; Success
 * and Failure carry only their senders.
 */
using Happy.Messages;
using System.Collections.Generic;

namespace Crashers
{
    public class TransactionBundleItem
    {
        /// <summary>
        /// Marks an unset item with a null ItemId and an ItemAmount of -1 until the setters are
        /// called.
        /// </summary>
        public TransactionBundleItem()
        {
            ItemId = null;
            ItemAmount = -1;
        }

        public string ItemId { get; set; }
        public int ItemAmount { get; set; }
    }

    public class LogTransactionMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            public Success(object sender)
                : base(sender)
            {
            }
        }

        public class Failure : HappyMessageBase
        {
            public Failure(object sender)
                : base(sender)
            {
            }
        }

        public static void _ForceAOT()
        {
            HappyMessengerHub messenger = null;

            messenger.Publish<LogTransactionMsg>(new LogTransactionMsg(null));
            messenger.Publish<Success>(new Success(null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<LogTransactionMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public string TransactionType;
        public string Price;
        public string CurrencyType;
        public string ItemId;
        public string ItemCategory;
        public string ItemType;
        public string TransactionLocation;
        /// <summary>
        /// Starts empty so callers can Add items right after construction without creating the
        /// list.
        /// </summary>
        public List<TransactionBundleItem> TransactionBundleItems = new List<TransactionBundleItem>();

        public LogTransactionMsg(object sender)
            : base(sender)
        {
        }
    }
}
