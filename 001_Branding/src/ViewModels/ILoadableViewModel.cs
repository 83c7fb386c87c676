/*
 * Contract for view models that expose an awaitable OnLoad step.
 */
using System.Threading.Tasks;

namespace Branding.ViewModels
{
    public interface ILoadableViewModel
    {
        Task OnLoad();
    }
}
