/*
 * Builds a variables object from an _OvicYNEHhSMK5AkRzandJ7WMggE, sends it under an operation name
 * derived from query, and returns the response's sole item. Any count other than exactly one
 * yields null. Each optional group contributes a true flag plus one value only when its sub-object
 * is non-null and its _5t1ng2GPy019e5U3xqXvrtobCSJ is true.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class ClientApi
{
	internal async Task<_OvicYNEHhSMK5AkRzandJ7WMggE> BuildPayloadAsync(_OvicYNEHhSMK5AkRzandJ7WMggE input, string query)
	{
		// A null input returns before any request is made.
		if (input == null)
		{
			return null;
		}
		// query is appended to a fixed prefix, so it supplies only the suffix of the operation
		// name.
		string name = string.Concat(Module.q<string>(1349816405), query);
		JObject variables = new JObject();
		variables.Add("nodeIDs", input._JSrwrnEe1XIwrUSJqAth1rgh3pP);
		variables.Add(Module.r<string>(666572989), input._P0hhIR41MnGNxrT0GnARSbcKKx);
		variables.Add("videoID", input._7c2fXICYPM9KNW2S6POkI7SVexe);
		variables.Add(Module.r<string>(1873038711), input._lYXWJe6UpKxMltpqh8d2eFLTIId);
		variables.Add(Module.o<string>(-1863388698), input._jg6xvNbXwRy2NBcvGU7fUi9XzNd);
		variables.Add(Module.p<string>(-381687919), input._HZVHtQSUeBlXPPiyoemmOHptYbE);
		variables.Add(Module.p<string>(-461592868), input._O2NXbYd1ArlKfySaPsNIhrUakaG);
		// The key is added only when the flag is true, so a false value is omitted rather than
		// sent as false.
		if (input._YU2eDOWPDEwgPFKuPHCHnsgD92L)
		{
			variables.Add(Module.r<string>(-1263687709), true);
		}
		if (input._jG1OYhlcuhfttaTjbJPbDrMDgTc != null && input._jG1OYhlcuhfttaTjbJPbDrMDgTc._5t1ng2GPy019e5U3xqXvrtobCSJ)
		{
			variables.Add(Module.r<string>(1728293792), true);
			variables.Add(Module.p<string>(1316215960), input._jG1OYhlcuhfttaTjbJPbDrMDgTc._QhQDeemNNMVBCF5wxhX82VrMC1cA);
		}
		if (input._H7zFzPb1PWgJLzLjboH1DOqav1P != null && input._H7zFzPb1PWgJLzLjboH1DOqav1P._5t1ng2GPy019e5U3xqXvrtobCSJ)
		{
			variables.Add(Module.q<string>(178854454), true);
			variables.Add(Module.s<string>(-1770320118), input._H7zFzPb1PWgJLzLjboH1DOqav1P._BGP87n7gT4DYq3ghhC40AE6dmLF);
		}
		if (input._eXhHnb6o2MdMDEp6lr5SoszTL9E != null && input._eXhHnb6o2MdMDEp6lr5SoszTL9E._5t1ng2GPy019e5U3xqXvrtobCSJ)
		{
			variables.Add(Module.r<string>(1149173354), true);
			variables.Add(Module.o<string>(1671586842), input._eXhHnb6o2MdMDEp6lr5SoszTL9E._TrVdO9hajDQWvfr7HHg9ilNAn4cA);
		}
		ApiResponse2<List<_OvicYNEHhSMK5AkRzandJ7WMggE>> result = await this._SiEyrqPujgChr0RgO6uO3pxBYzL<ApiResponse2<List<_OvicYNEHhSMK5AkRzandJ7WMggE>>>(name, variables).ConfigureAwait(false);
		// With zero or several items, the result is null.
		if (result._957av2a6GsxhyIgfkXzYIqkdPUBA.Count == 1)
		{
			_OvicYNEHhSMK5AkRzandJ7WMggE first = result._957av2a6GsxhyIgfkXzYIqkdPUBA[0];
			return first;
		}
		else
		{
			return null;
		}
	}
}
