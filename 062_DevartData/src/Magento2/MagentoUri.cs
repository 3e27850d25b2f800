/*
 * Supplies URI query formatting for Magento, using the same date, date-time and time patterns as
 * MagentoQuery so URL values match JSON body values.
 */
namespace Devart.Data.Magento2
{
    internal class MagentoUri : UriQuery {
        public MagentoUri(): base() { }

        public override string DateTimeFormat
        {
            get
            {
                string format = "yyyy-MM-dd HH:mm:ss";
                return format;
            }
        }

        public override string DateFormat
        {
            get
            {
                string format = "yyyy-MM-dd";
                return format;
            }
        }

        public override string TimeFormat
        {
            get
            {
                string format = "HH:mm:ss";
                return format;
            }
        }
    }
}
