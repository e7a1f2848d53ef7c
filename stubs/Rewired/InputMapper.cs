// Stand-in for Rewired's InputMapper: listens on the controller of a map for the next pressed element and binds it to an action in that map.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class InputMapper
    {
        public enum ConflictResponse { Cancel = 0, Replace = 1, Add = 2 }

        public sealed class Options
        {
            public float timeout { get; set; } = 5f;
            public bool ignoreMouseXAxis { get; set; } = true;
            public bool ignoreMouseYAxis { get; set; } = true;
        }

        public sealed class Context
        {
            public int actionId { get; set; } = -1;
            public AxisRange actionRange { get; set; } = AxisRange.Full;
            public ControllerMap controllerMap { get; set; }
            public ActionElementMap actionElementMapToReplace { get; set; }
            public Context Clone() => (Context)MemberwiseClone();
        }

        public sealed class StartedEventData
        {
            internal StartedEventData(InputMapper inputMapper, Context context) { this.inputMapper = inputMapper; this.context = context; }
            public InputMapper inputMapper { get; }
            public Context context { get; }
        }

        public sealed class StoppedEventData
        {
            internal StoppedEventData(InputMapper inputMapper, Context context) { this.inputMapper = inputMapper; this.context = context; }
            public InputMapper inputMapper { get; }
            public Context context { get; }
        }

        public sealed class ConflictFoundEventData
        {
            internal ConflictFoundEventData(InputMapper inputMapper, Context context, Action<ConflictResponse> responseCallback)
            {
                this.inputMapper = inputMapper; this.context = context; this.responseCallback = responseCallback;
            }
            public InputMapper inputMapper { get; }
            public Context context { get; }
            // Every action and map category of the table is user-assignable, so no conflict is protected.
            public bool isProtected => false;
            public Action<ConflictResponse> responseCallback { get; }
        }

        Context context;
        bool running;
        ActionElementMap pending;
        List<ActionElementMap> pendingConflicts;
        int startFrame;
        double startTime;

        public Options options { get; } = new Options();
        public event Action<StartedEventData> StartedEvent;
        public event Action<StoppedEventData> StoppedEvent;
        public event Action<ConflictFoundEventData> ConflictFoundEvent;

        public void Start(Context mappingContext)
        {
            if (mappingContext == null || mappingContext.controllerMap == null || DefaultMap.Action(mappingContext.actionId) == null)
            {
                Debug.LogError("Rewired: InputMapper.Start needs a Context with a controller map and a valid action id.");
                return;
            }
            Stop();
            context = mappingContext.Clone();
            running = true;
            pending = null;
            startFrame = Time.frameCount;
            startTime = Time.realtimeSinceStartupAsDouble;
            ReInput.AddMapper(this);
            StartedEvent?.Invoke(new StartedEventData(this, context));
        }

        public void Stop()
        {
            if (!running) return;
            Abort();
            StoppedEvent?.Invoke(new StoppedEventData(this, context));
        }

        public void RemoveAllEventListeners()
        {
            StartedEvent = null;
            StoppedEvent = null;
            ConflictFoundEvent = null;
        }

        internal void Abort()
        {
            running = false;
            pending = null;
            ReInput.RemoveMapper(this);
        }

        // Once a frame, from the frame after Start.
        internal void Tick()
        {
            if (!running || pending != null || Time.frameCount <= startFrame) return;
            if (options.timeout > 0f && Time.realtimeSinceStartupAsDouble - startTime >= options.timeout) { Stop(); return; }
            var map = context.controllerMap;
            if (!map.controller.PollNew(out int element, out float value)) return;

            bool axis = map.controller.IsAxis(element);
            var found = new ActionElementMap
            {
                actionId = context.actionId,
                elementType = axis ? ControllerElementType.Axis : ControllerElementType.Button,
                elementIdentifierId = element,
            };
            if (axis && context.actionRange == AxisRange.Full) { found.axisRange = AxisRange.Full; found.axisContribution = Pole.Positive; }
            else
            {
                found.axisRange = axis && value < 0f ? AxisRange.Negative : AxisRange.Positive;
                found.axisContribution = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            }

            var conflicts = map.elements.FindAll(e => e != context.actionElementMapToReplace && e.Overlaps(found));
            if (conflicts.Count == 0 || ConflictFoundEvent == null) { Apply(found, conflicts, ConflictResponse.Replace); return; }
            pending = found;
            pendingConflicts = conflicts;
            ConflictFoundEvent(new ConflictFoundEventData(this, context, response => Respond(found, response)));
        }

        void Respond(ActionElementMap found, ConflictResponse response)
        {
            if (!running || pending != found) return;
            pending = null;
            if (response == ConflictResponse.Cancel) { startFrame = Time.frameCount; return; }
            Apply(found, pendingConflicts, response);
        }

        void Apply(ActionElementMap found, List<ActionElementMap> conflicts, ConflictResponse response)
        {
            var map = context.controllerMap;
            if (response == ConflictResponse.Replace) foreach (var c in conflicts) map.Remove(c);
            var target = context.actionElementMapToReplace;
            if (target != null && target.controllerMap == map) target.CopyBinding(found);
            else map.Add(found);
            Stop();
        }
    }
}
