/*
 * Builds URI queries for MailChimp with the same date, time and date-time formats as
 * MailChimpQuery, leaving everything else to UriQuery.
 */
namespace Devart.Data.MailChimp {
using Devart.Common;
using Devart.Data;

internal class MailChimpUri : UriQuery {

  public MailChimpUri() {
  }

  public override string DateTimeFormat {
    get {
      return "yyyy-MM-dd HH:mm:ss";
    }
  }

  public override string DateFormat {
    get {
      return "yyyy-MM-dd";
    }
  }

  public override string TimeFormat {
    get {
      return "HH:mm:ss";
    }
  }
}
}
