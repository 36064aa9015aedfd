/*
 * Models for the JSON envelopes the app reads and writes. A response carries a success flag and
 * optional error details, and the generic version adds a data payload and a message. A paginated
 * result pairs its items with offset, limit and total counts.
 */
using System.Text.Json.Serialization;

namespace QUAVERIX.Models
{
    public class ApiResponse
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        /// <summary>
        /// Nullable, so a response with no error code maps to null rather than zero.
        /// </summary>
        [JsonPropertyName("error_code")]
        public int? ErrorCode { get; set; }

        [JsonPropertyName("error")]
        public string? Error { get; set; }
    }

    public class ApiResponse<T> : ApiResponse
    {
        [JsonPropertyName("data")]
        public T? ResponseData { get; set; }

        [JsonPropertyName("message")]
        public string? Message{ get; set; }
    }

    public class PaginnatedResponse<T>
    {
        /// <summary>
        /// Order 1 puts the data after meta, which has order 0, so the JSON always leads with meta.
        /// </summary>
        [JsonPropertyOrder(1)]
        [JsonPropertyName("data")]
        public required T Data { get; set; }

        [JsonPropertyOrder(0)]
        [JsonPropertyName("meta")]
        public required PageMeta Meta { get; set; }
    }

    public class PageMeta
    {
        [JsonPropertyName("offset")]
        public int Offset { get; set; }

        [JsonPropertyName("limit")]
        public int Limit { get; set; }

        [JsonPropertyName("total")]
        public int Total { get; set; }
    }
}
