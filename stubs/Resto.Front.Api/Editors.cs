// Stand-in for the iikoFront API (Resto.Front.Api): edit sessions, exceptions and UI, written from how Plugin.SailPlay calls them.
using System;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Editors.Stubs;

namespace Resto.Front.Api.Editors
{
    /// <summary>Records changes; <c>IOperationService.SubmitChanges</c> applies them.</summary>
    public interface IEditSession
    {
        void AddOrderExternalData(string key, string value, bool isPublic, IOrder order);
        void AddExternalPaymentItem(decimal sum, bool isProcessed, IPaymentType paymentType, IOrder order);
        void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order);
        INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrder order);
        void AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrder order, INewOrderProductItemStub productItem);
    }

    public interface ISubmittedEntities
    {
    }
}

namespace Resto.Front.Api.Editors.Stubs
{
    /// <summary>A product item added in an edit session and not yet submitted.</summary>
    public interface INewOrderProductItemStub
    {
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message)
        {
        }
    }

    public class EntityAlreadyInUseException : Exception
    {
    }

    public class EntityModifiedException : Exception
    {
    }

    public class ConstraintViolationException : Exception
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ShowErrorPopup(string message);
        bool ShowYesNoPopup(string title, string message);
        string ShowKeyboard(string caption, string initialText, bool isMultiline, int maxTextLength, bool capitalize);
    }
}
