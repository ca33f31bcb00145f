    /*
     * Moves a run between the flows of a compiled program. ValidateCall checks a call node against
     * its callee ahead of time. Enter binds arguments, saves the caller's state as a frame on the
     * snapshot's CallStack and switches to the callee. Return pops that frame, copies bound
     * outputs into the restored caller locals and follows the call node's result port. Both mutate
     * the shared RunSnapshot in place, so each Return pairs with an earlier Enter.
     */
    using System.Text; using System.Text.Json; using System.Text.Json.Nodes; using System.Text.Json.Serialization;
    namespace Lordemex.SharedLogic.ContentProcess;
    public static class FlowSubflows
    {
        /// <summary>
        /// With no compiled program, the supplied flow is used. Otherwise the flow is looked up by
        /// ActiveFlowId, or by RootFlowId when that id is empty; an unknown id throws from the
        /// dictionary indexer.
        /// </summary>
        public static FlowDefinition ActivePlan(FlowDefinition supplied, RunSnapshot snapshot) => snapshot.Program == null ? supplied : snapshot.Program.Flows[snapshot.ActiveFlowId.Length==0 ? snapshot.Program.RootFlowId : snapshot.ActiveFlowId];
        public static Dictionary<string,JsonElement> InitialLocals(FlowDefinition flow)=>flow.Locals.ToDictionary(local=>local.Key,FlowValues.Zero);
        /// <summary>
        /// Returns messages prefixed with the parent flow id and call node id, and an empty list
        /// means the call passed every check.
        /// </summary>
        public static List<string> ValidateCall(FlowDefinition parent, FlowNode call, FlowDefinition child) {
            List<string> issues=new(); var p=call.Params!.Value; var prefix=parent.Document.Id+"/"+call.Id+": ";
            if(p.TryGetProperty("flow_revision",out var revision)&&revision.GetString()!=child.Document.Revision) issues.Add(prefix+"被调用版本不匹配");
            var inputs=ObjectFields(p,"inputs");
            // An unbound callee input is an issue only when it has no Init. Bound expressions are
            // validated in the parent's context against the callee's input declaration.
            foreach(var input in child.Inputs){if(!inputs.TryGetValue(input.Key,out var value)){if(input.Init==null) issues.Add(prefix+"缺必填输入: "+input.Key);continue;}List<ValidationIssue> expressionIssues=new(); FlowValues.ValidateExpression(value,parent,input,"/inputs/"+input.Key,expressionIssues);issues.AddRange(expressionIssues.Select(issue=>prefix+issue));}
            foreach(var key in inputs.Keys.Where(key=>!child.Inputs.Any(input=>input.Key==key))) issues.Add(prefix+"未声明输入: "+key);
            var actors=ObjectFields(p,"actorBindings");
            foreach(var key in child.Actors.Where(key=>!actors.ContainsKey(key))) issues.Add(prefix+"缺必填演员: "+key);
            // Each binding must name a declared callee actor and be a valid target. A kind "actor"
            // binding must also refer to an actor the parent declares, because Bind resolves it
            // through the caller's bindings.
            foreach(var item in actors){if(!child.Actors.Contains(item.Key)){issues.Add(prefix+"未声明演员: "+item.Key);continue;} List<ValidationIssue> targetIssues=new(); EventMotionValidation.ValidateTarget(item.Value,"/actorBindings/"+item.Key,targetIssues); issues.AddRange(targetIssues.Select(issue=>prefix+issue)); if(targetIssues.Count==0 && item.Value.GetProperty("kind").GetString()=="actor" && !parent.Actors.Contains(item.Value.GetProperty("actor_ref").GetString()!)) issues.Add(prefix+"调用者演员未声明");}
            // The binding value must be a string naming a parent local whose Type, Unit and
            // Precision all match the callee output; a non-string value or an unknown name fails
            // the same way.
            foreach(var output in ObjectFields(p,"outputBindings")){var declaration=child.Outputs.FirstOrDefault(candidate=>candidate.Key==output.Key);var local=output.Value.ValueKind==JsonValueKind.String ? parent.Locals.FirstOrDefault(item=>item.Key==output.Value.GetString()) : null;if(declaration==null||local==null||declaration.Type!=local.Type||declaration.Unit!=local.Unit||declaration.Precision!=local.Precision)issues.Add(prefix+"输出绑定须为已声明同类型/单位/精度的父局部变量: "+output.Key);}
            return issues;
        }
        /// <summary>
        /// Binds arguments for a top-level run. A null supplied counts as empty, and missing inputs
        /// fall back to Init. Every value goes through CheckValue, and every declared actor is
        /// required. Kind "actor" is refused because there are no caller bindings to resolve it
        /// from. The run's arguments are complete only when the returned list is empty.
        /// </summary>
        internal static List<string> BindRootArguments(FlowDefinition flow,FlowCallArguments supplied,out FlowCallArguments bound){supplied??=new();bound=new();List<string> issues=[];foreach(var input in flow.Inputs){if(!supplied.Inputs.TryGetValue(input.Key,out var value)){if(input.Init==null){issues.Add("缺必填输入: "+input.Key);continue;}value=input.Init.Value;}var issue=FlowValues.CheckValue(input,value);if(issue!=null)issues.Add("输入 "+input.Key+": "+issue);else bound.Inputs.Add(input.Key,value);}foreach(var key in supplied.Inputs.Keys.Where(key=>!flow.Inputs.Any(input=>input.Key==key)))issues.Add("未声明输入: "+key);foreach(var key in flow.Actors){if(!supplied.Actors.TryGetValue(key,out var actor)){issues.Add("缺必填演员: "+key);continue;}List<ValidationIssue> actorIssues=[];EventMotionValidation.ValidateTarget(JsonSerializer.SerializeToElement(actor),"/actors/"+key,actorIssues);issues.AddRange(actorIssues.Select(issue=>issue.ToString()));if(actor.Kind=="actor")issues.Add("根调用演员须为具体选择器");else bound.Actors.Add(key,actor);}foreach(var key in supplied.Actors.Keys.Where(key=>!flow.Actors.Contains(key)))issues.Add("未声明演员: "+key);return issues;}
        /// <summary>
        /// An absent section gives an empty dictionary, so optional inputs, actorBindings and
        /// outputBindings read as having no entries.
        /// </summary>
        internal static Dictionary<string,JsonElement> ObjectFields(JsonElement parameters,string key)=>parameters.TryGetProperty(key,out var value)?value.EnumerateObject().ToDictionary(field=>field.Name,field=>field.Value):new();
        /// <summary>
        /// Evaluates the call's expressions against the live caller snapshot. On false, reason
        /// holds the failing message, and arguments may be only partly filled.
        /// </summary>
        public static bool Bind(FlowDefinition child,FlowNode call,RunSnapshot snapshot,IFactProvider facts,out FlowCallArguments arguments,out string reason)
        {
            arguments=new(); reason=""; var p=call.Params!.Value;
            foreach(var input in child.Inputs)
            {
                // An unbound input takes its Init without a CheckValue call. An input with neither
                // a binding nor an Init throws here; ValidateCall reports that case as a missing
                // input.
                var fields=ObjectFields(p,"inputs"); if(!fields.TryGetValue(input.Key,out var expression)) {arguments.Inputs.Add(input.Key,input.Init!.Value);continue;}
                if(!FlowValues.Evaluate(expression,snapshot,facts,out var value,out reason)) return false; var issue=FlowValues.CheckValue(input,value); if(issue!=null){reason="输入 "+input.Key+": "+issue;return false;} arguments.Inputs.Add(input.Key,value);
            }
            foreach(var binding in ObjectFields(p,"actorBindings"))
            {
                // A kind "actor" target is replaced by the caller's current binding for its
                // actor_ref, so the callee only receives concrete targets.
                var target=JsonSerializer.Deserialize<EventMotionTarget>(binding.Value.GetRawText())!;
                arguments.Actors.Add(binding.Key,target.Kind=="actor"?snapshot.ActorBindings[target.ActorRef!]:target);
            }
            return true;
        }
        /// <summary>
        /// With no actor bindings, the original element comes back untouched. Otherwise a parsed
        /// copy is rewritten and serialized again.
        /// </summary>
        internal static JsonElement ResolveParameters(JsonElement parameters, RunSnapshot snapshot) { if (snapshot.ActorBindings.Count == 0) return parameters; return JsonSerializer.SerializeToElement(Resolve(JsonNode.Parse(parameters.GetRawText())!, snapshot)); }
        /// <summary>
        /// Replaces an object of kind "actor" whole by the bound target for its actor_ref, and
        /// walks other objects and arrays recursively. Object keys are copied with ToArray before
        /// properties are reassigned. An array item is reassigned only when Resolve returns a
        /// different node.
        /// </summary>
        static JsonNode Resolve(JsonNode value, RunSnapshot snapshot) { if (value is JsonObject node) { if (node["kind"]?.ToString() == "actor") return JsonSerializer.SerializeToNode(snapshot.ActorBindings[node["actor_ref"]!.GetValue<string>()])!; foreach (var key in node.Select(field => field.Key).ToArray()) if (node[key] != null) node[key] = Resolve(node[key]!, snapshot); } else if (value is JsonArray nodes) for (var index = 0; index < nodes.Count; index++) { var item = nodes[index]; if (item != null) { var resolved = Resolve(item, snapshot); if (!ReferenceEquals(item, resolved)) nodes[index] = resolved; } } return value; }
        public static bool Enter(FlowDefinition parent,FlowNode call,RunSnapshot snapshot,IFactProvider facts,out string next,out string reason)
        {
            next=""; reason="";
            if(snapshot.Program==null){reason="公共调用需要已编译的流程依赖闭包";return false;}
            // Depth counts CallDepth plus the frames already on the stack. With MaxCallDepth 4,
            // CallDepth 1 and three frames, 1+3=4 reaches the budget, so the call is refused.
            if(snapshot.CallDepth+snapshot.CallStack.Count>=snapshot.Program.Policy.MaxCallDepth){reason=$"公共调用深度超过预算 {snapshot.Program.Policy.MaxCallDepth}";return false;}
            var p=call.Params!.Value; var child=snapshot.Program.Flows[p.GetProperty("flow_ref").GetString()!]; if(!Bind(child,call,snapshot,facts,out var arguments,out reason))return false;
            // Takes the entry whose Id equals entry_ref, or the only entry when entry_ref is
            // absent. Single throws when nothing matches, including an absent entry_ref with
            // several entries.
            var entryId=p.TryGetProperty("entry_ref",out var e)?e.GetString():null; var locals=InitialLocals(child); var entry=child.Entries.Single(item=>item.Id==entryId||(entryId==null&&child.Entries.Count==1));
            // The filter sees the callee's fresh locals and bound inputs. Unknown or Conflict
            // aborts the call. False never enters the callee and leaves the caller's node by its
            // "failed" port.
            if(entry.Filter!=null){var o=FlowLocalFacts.Evaluate(entry.Filter,facts,locals,arguments.Inputs,snapshot.RunId,snapshot.VisitCount);if(o.Result is PredResult.Unknown or PredResult.Conflict){reason="公共流程入口条件: "+o.Reason;return false;}if(o.Result==PredResult.False)return Follow(parent,call.Id,"failed",snapshot,out next,out reason);}
            // The frame stores the caller's Locals, Inputs and ActorBindings before they are
            // swapped out; Return restores exactly these.
            snapshot.CallStack.Add(new FlowCallFrame{FlowId=parent.Document.Id,CallNodeId=call.Id,Locals=snapshot.Locals,Inputs=snapshot.Inputs,ActorBindings=snapshot.ActorBindings});
            snapshot.ActiveFlowId=child.Document.Id; snapshot.Locals=locals; snapshot.Inputs=arguments.Inputs; snapshot.ActorBindings=arguments.Actors; next=entry.TargetNode; snapshot.Trace.Add($"call {parent.Document.Id}/{call.Id} → {child.Document.Id}/{entry.Id}"); return true;
        }
        public static bool Return(string result,RunSnapshot snapshot,IFactProvider facts,out string next,out string reason)
        {
            next=""; reason="";
            if(result is not ("completed" or "failed" or "cancelled")){reason="公共流程未声明返回结果: "+result;return false;}
            // frame.FlowId is the caller's flow, which holds the call node whose outputBindings
            // map callee output keys to caller local names.
            var frame=snapshot.CallStack[^1]; var child=snapshot.Program!.Flows[frame.FlowId]; var call=child.Nodes.Single(node=>node.Id==frame.CallNodeId); var output=new Dictionary<string,JsonElement>();
            // Outputs are evaluated only for completed, and before the pop, so their values read
            // the callee's locals and inputs. If evaluation fails, the method returns false with
            // the frame still on the stack.
            if(result=="completed"){foreach(var binding in ObjectFields(call.Params!.Value,"outputBindings")){var declaration=snapshot.Program.Flows[snapshot.ActiveFlowId].Outputs.Single(item=>item.Key==binding.Key);if(!FlowValues.Evaluate(JsonSerializer.SerializeToElement(declaration.Value),snapshot,facts,out var value,out reason))return false;output[binding.Value.GetString()!]=value;}}
            snapshot.CallStack.RemoveAt(snapshot.CallStack.Count-1); snapshot.Trace.Add($"return {snapshot.ActiveFlowId}({result}) → {frame.FlowId}/{frame.CallNodeId}");
            snapshot.ActiveFlowId=frame.FlowId; snapshot.CurrentNode=frame.CallNodeId; snapshot.Locals=frame.Locals; snapshot.Inputs=frame.Inputs; snapshot.ActorBindings=frame.ActorBindings;
            foreach(var value in output)snapshot.Locals[value.Key]=value.Value;
            return Follow(child,frame.CallNodeId,result,snapshot,out next,out reason);
        }
        /// <summary>
        /// Exactly one edge may leave nodeId on the port; zero or several edges fail, and reason
        /// gives the count.
        /// </summary>
        static bool Follow(FlowDefinition flow,string nodeId,string port,RunSnapshot snapshot,out string next,out string reason){next="";reason="";var edges=flow.Edges.Where(e=>e.From.NodeId==nodeId&&e.From.Port==port).ToList(); if(edges.Count!=1){reason=$"{flow.Document.Id}/{nodeId}.{port} 出口 {edges.Count} 条（须唯一）";return false;} next=edges[0].To.NodeId; snapshot.Trace.Add($"{nodeId}.{port} → {next}"); return true;}
    }
