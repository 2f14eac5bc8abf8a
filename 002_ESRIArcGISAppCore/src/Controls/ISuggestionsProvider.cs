/*
 * Produces suggestions for typed text asynchronously, and can be cancelled through the token.
 */
using System.Collections;
using System.Threading;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public interface ISuggestionsProvider
    {
        Task<IEnumerable> SuggestAsync(string text, CancellationToken cancellationToken);
    }
}
