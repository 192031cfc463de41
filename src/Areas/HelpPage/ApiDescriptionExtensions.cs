using System;
using System.Text;
using System.Web;
using System.Web.Http.Description;
namespace Task1API.Areas.HelpPage
{
    /// <summary>
    /// Use this static class to provide extension methods on <see cref="ApiDescription"/> for producing a friendly id for an action
    /// to be used for generating sample requests and responses.
    /// </summary>
    public static class ApiDescriptionExtensions
    {
        /// <summary>
        /// Gets the friendly identifier for the action.</summary>
        /// <param name="description">The <see cref="System.Web.Http.Description.ApiDescription"/> which describes the action.</param>
        /// <returns>The friendly identifier.</returns>
        public static string GetFriendlyId(this ApiDescription description)
        {
            // Only the text before the first '?' becomes the path, and only the text between the
            // first and second '?' is read for query keys.
            string[] parts = description.RelativePath.Split('?');
            string relativePath = parts[0];
            string queryKeyString = null;
            if (parts.Length > 1)
            {
                string[] queryKeys = HttpUtility.ParseQueryString(parts[1]).AllKeys;
                queryKeyString = String.Join("_", queryKeys);
            }
            StringBuilder result = new StringBuilder();
            // Example: GET with "api/users/getUser/{id}" gives "GET-api-users-getUser-id".
            result.AppendFormat("{0}-{1}", description.HttpMethod.Method, relativePath.Replace("/", "-").Replace("{", string.Empty).Replace("}", string.Empty));
            if (queryKeyString != null)
            {
               // Query keys are joined by underscores, with dots turned into hyphens, so
               // "?a.b=1&c=2" appends "_a-b_c".
               result.AppendFormat("_{0}", queryKeyString.Replace('.', '-'));
            }
            return result.ToString();
           
        }
    }
}
