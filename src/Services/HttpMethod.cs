using QUAVERIX.Models;

namespace QUAVERIX.Services;

/// <summary>
/// Inside QUAVERIX.Services this name hides System.Net.Http.HttpMethod, so code here needs
/// qualification to reach the framework type.
/// </summary>
public enum HttpMethod
{
    /// <summary>
    /// PostFiles is not an HTTP verb; it is kept apart from Post for file uploads.
    /// </summary>
    Get, Post, Put, Delete, Patch, PostFiles
}
