/*
 * Builds JSON or URL requests for three endpoints, sends them through the shared Get and Send
 * helpers, and returns the first entry of each response's Data list, or null when that list is
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class ApiClient
{
   public async Task<CachedPage> GetCachedPageAsync(string endpoint, string query)
   {
      // Joins the parts as plain strings, without escaping endpoint or query.
      var url = "url_prefix" + endpoint + "url_separator" + query;

      var response = await Get<DataResponse<CachedPage>>(url).ConfigureAwait(false);

      return response.Data.FirstOrDefault();
   }

   public async Task<ChatChoice> SendChatChoiceAsync(string valueText, JObject source)
   {
      var payload = new JObject
      {
         { "value_key", valueText }
      };
      // Merge runs after value_key is set, so a value_key property in source replaces valueText.
      payload.Merge(source);

      var response = await Send<DataResponse<ChatChoice>>("chat_endpoint", payload).ConfigureAwait(false);

      return response.Data.Count > 0 ? response.Data[0] : null;
   }

   public async Task<ListItem> CreateListItemAsync(string label, string description, List<string> items, int number)
   {
      var payload = new JObject();
      payload["label_key"] = label;
      payload["description_key"] = description;

      var entries = new JArray();
      // Each string becomes its own object under item_key; an empty list sends an empty array.
      foreach (var item in items)
      {
         var entry = new JObject();
         entry["item_key"] = item;
         entries.Add(entry);
      }

      payload["items_key"] = entries;
      payload["number_key"] = number;

      var response = await Send<DataResponse<ListItem>>("list_endpoint", payload).ConfigureAwait(false);

      return response.Data.Count > 0 ? response.Data[0] : null;
   }
}
