using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using QUAVERIX.Models;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

/// <summary>
/// Sends a request to the API with the signed-in user's bearer token and reads the ApiResponse
/// back; an error status or a network failure comes back as a failed ApiResponse.
/// </summary>
public abstract class BaseClientService
{
    /// <summary>Name of the HttpClient set up on the environment's base URL.</summary>
    public const string ClientName = "QUAVERIX.Api";

    protected readonly IHttpClientFactory _clientFactory;
    protected readonly SqlLiteRepository _repository;
    protected readonly LocalSqlLiteCoreService _sqlLiteService;

    protected BaseClientService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService)
    {
        _clientFactory = clientFactory;
        _repository = repository;
        _sqlLiteService = sqlLiteService;
    }

    /// <summary>
    /// The body goes as JSON; with PostFiles it is ready-made content (multipart) sent by POST.
    /// </summary>
    protected async Task<ApiResponse<T>> ProcessRequest<T>(string url, HttpMethod method, object? body = null)
    {
        try
        {
            var client = _clientFactory.CreateClient(ClientName);
            using var request = new HttpRequestMessage(ToHttpMethod(method), url);
            var token = RuntimeStorage.Instance().JwtToken;
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (body is HttpContent content)
                request.Content = content;
            else if (body != null)
                request.Content = JsonContent.Create(body, body.GetType());

            using var response = await client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            ApiResponse<T>? result = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(text))
                    result = JsonSerializer.Deserialize<ApiResponse<T>>(text);
            }
            catch (JsonException)
            {
                // A failure's null data can't be read as T: keep its error all the same.
                var failure = TryRead(text);
                result = new ApiResponse<T> { Success = false, ErrorCode = failure?.ErrorCode, Error = failure?.Error };
            }
            result ??= new ApiResponse<T>();
            if (!response.IsSuccessStatusCode)
            {
                result.Success = false;
                result.ErrorCode ??= (int)response.StatusCode;
                result.Error ??= response.ReasonPhrase;
            }
            return result;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            return new ApiResponse<T> { Success = false, Error = ex.Message };
        }
    }

    static ApiResponse? TryRead(string text)
    {
        try
        {
            return JsonSerializer.Deserialize<ApiResponse>(text);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static System.Net.Http.HttpMethod ToHttpMethod(HttpMethod method) => method switch
    {
        HttpMethod.Get => System.Net.Http.HttpMethod.Get,
        HttpMethod.Put => System.Net.Http.HttpMethod.Put,
        HttpMethod.Delete => System.Net.Http.HttpMethod.Delete,
        HttpMethod.Patch => System.Net.Http.HttpMethod.Patch,
        _ => System.Net.Http.HttpMethod.Post,
    };
}
