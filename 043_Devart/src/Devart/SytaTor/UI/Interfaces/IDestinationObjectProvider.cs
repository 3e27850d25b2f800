/*
 * Describes an async source of destination objects, with an object-type setting and a predicate
 * filter, that returns an owner's objects as a presenter task and offers Cancel.
 */
using System.Threading.Tasks;
using Devart.SytaTor.Controls;
using Devart.SytaTor.UI.ViewModel;

namespace Devart.SytaTor.UI.Interfaces
{
    public interface IDestinationObjectProvider
    {
        System.Predicate<IDbObject> DbObjectsFilter { get; set; }

        void Cancel();

        DbObjectType ObjectTypes { get; set; }

        Task<IDestinationObjectPresenter> GetObjectsAsync(IDbObject owner);
    }
}
