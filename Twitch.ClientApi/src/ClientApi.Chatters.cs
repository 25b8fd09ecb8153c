using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class ClientApi
{
   #region Private Methods

   /// <summary>
   /// Gathers the chatters of one group, following every page (-1 passed to QueryApiAsync).
   /// Responses with no Chatters are dropped, and Distinct returns each Viewer once.
   /// </summary>
   private async Task<List<Viewer>> GetChatters( string key )
   {
      //Send the 'search' request.
      string relPath = String.Format( null, "group/user/{0}/chatters", key );
      Task<List<ChannelViewer>> t = QueryApiAsync<ChannelViewer>( relPath, -1 );

      //Wait for the response(s).
      List<ChannelViewer> responses = await t.ConfigureAwait( false );

      //Return the complete collection of results.
      return responses.Where( c => c.Chatters != null ).Select( c => c.Chatters ).Distinct().ToList();
   }

   /// <summary>
   /// Returns (Total, Count) from one response. A missing value becomes 0, so 0 can mean either
   /// none or not reported.
   /// </summary>
   private async Task<Tuple<Int32, Int32>> GetChatterCounts( string key )
   {
      //Send the 'count' request.
      string relPath = String.Concat( "", key, "" );
      Task<ApiResponse2<List<ChannelViewer>>> t = GetApiAsync<ApiResponse2<List<ChannelViewer>>>( relPath );

      //Wait for the response.
      ApiResponse2<List<ChannelViewer>> response = await t.ConfigureAwait( false );

      //Return both totals.
      return Tuple.Create( response.Total.GetValueOrDefault(), response.Count.GetValueOrDefault() );
   }

   private async Task<List<string>> GetChatters( string suffix, IEnumerable<int> ids )
   {
      //Send the 'search' request.
      string idsStr = String.Join( String.Empty, ids );
      // Joins the ids with no separator and trims leading '&' from the result. For ids 5 and 7 the
      // query is "57".
      string id = String.Format( null, "group/chats/{0}?{1}", suffix, idsStr.TrimStart( new[] { '&' } ) );
      Task<List<ChannelViewer>> t = QueryApiAsync<ChannelViewer>( id, -1 );

      //Wait for the response(s).
      List<ChannelViewer> responses = await t.ConfigureAwait( false );

      //Return the complete collection of results.
      return responses.Select( c => c.Name ).Distinct().ToList();
   }

   /// <summary>
   /// Only a single distinct name counts as private. An empty result gives false.
   /// </summary>
   private async Task<Boolean> IsPrivate( String login, Int32 id )
   {
      //Send the 'search' request.
      Task<List<String>> t = GetChatters( login, new List<Int32>() { id } );

      //Wait for the response(s).
      List<string> result = await t.ConfigureAwait( false );

      return ( result.Count == 1 );
   }

   #endregion
}
