// Stand-in for PlayMaker's FSM runtime (HutongGames.PlayMaker): the state action base and the
// variables and attributes that the actions use. The host plays the FSM: it calls Reset, fills
// the variables and calls OnEnter.
using System;

namespace HutongGames.PlayMaker {

    public abstract class FsmStateAction {
        public bool Finished { get; private set; }

        public virtual void Reset() { }

        public virtual void OnEnter() { }

        public void Finish() {
            Finished = true;
        }
    }

    public class NamedVariable {
        public bool IsNone { get; set; }
    }

    public class FsmString : NamedVariable {
        public string Value { get; set; } = string.Empty;
    }

    public class FsmInt : NamedVariable {
        public int Value { get; set; }
    }

    public class FsmFloat : NamedVariable {
        public float Value { get; set; }
    }

    public class ActionCategoryAttribute : Attribute {
        public ActionCategoryAttribute(string category) { }
    }

    public class TooltipAttribute : Attribute {
        public TooltipAttribute(string text) { }
    }

    public class CompoundArrayAttribute : Attribute {
        public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName) { }
    }
}
