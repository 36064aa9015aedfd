/*
 * Gives every derived view model its own HttpClient, created at construction.
 */
using System.Net.Http;


namespace QUAVERIX.ViewsModels
{
    public class BaseViewModel
    {
        protected readonly HttpClient _httpClient;
        public BaseViewModel()
        {
            _httpClient=new HttpClient();
        }
    }
}
