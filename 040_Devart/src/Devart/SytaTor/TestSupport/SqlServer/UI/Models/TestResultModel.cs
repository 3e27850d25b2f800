using System.Runtime.CompilerServices;

using Devart.Common;
using Devart.SytaTor.DbObjectModels;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Models
{
    /// <summary>
    /// Defines the model of the result of a test executing.
    /// </summary>
    public class TestResultModel : TestViewModel
    {
        private TestStatus status;
        private string errorMessage;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TestResultModel(IDbObjectModel model) : base(model)
        {
        }

        /// <summary>
        /// Gets or sets the status of the test.
        /// </summary>
        public TestStatus Status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => status;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only a real change raises PropertyChanged, so setting the same status again
                // triggers no redundant refresh of the results view.
                if (status != value)
                {
                    status = value;
                    // Raised after the field is set, so handlers reading Status see the new value.
                    OnPropertyChanged(nameof(Status));
                }
            }
        }

        /// <summary>
        /// Gets or sets an error message in case the test fails.
        /// </summary>
        public string ErrorMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => errorMessage;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // String comparison here is by value, so assigning an equal message raises no
                // event; null and empty count as different values, so switching between them does
                // notify.
                if (errorMessage != value)
                {
                    errorMessage = value;
                    OnPropertyChanged(nameof(ErrorMessage));
                }
            }
        }
    }
}
