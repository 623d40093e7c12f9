/*
 * Decides which PriorityState objects may act at once, using eight bit layers and an integer
 * priority for each state. A state asks for focus through TryTakeFocus, which queues it in
 * curFocusRequest and sets needUpdate. The next Update rebuilds the per-layer maxima from the
 * active list. It then admits, keeps waiting or drops each request according to its behaviour
 * settings, and finally marks each admitted state active or paused against the new maxima.
 * curMaxPriorityLevel holds one maximum per layer bit and is shared by GetMaxPriority,
 * SetMaxPriority and UpdateMaxPriority. Work only happens on frames where needUpdate is set, so
 * changes made during a frame take effect on the following Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landenor.Helpers.DesignPatterns;

namespace Landenor.Helpers
{
    /// <summary>
    /// 
    /// La classe utilitaire PriorityManager permet de gérer des couches de type disponibilité pour la navigation
    /// 
    /// Exemple d'utilisation : 
    ///     Une Notification arrive sur la couche GUI avec une priorité de 5, si rien n'est dessus elle fonctionne.
    ///     La fenêtre est affiché, l'utilisateur se déplace et une autre notification arrive avec une priorité de 10 elle prend le dessus et peut intéragire.
    ///     Une fois finie, le manager reactive la première notification
    /// 
    /// Exemple d'utilisation : 
    ///     Une Notification arrive sur la couche GUI avec une priorité de 5, si rien n'est dessus elle fonctionne.
    ///     La fenêtre est affiché, l'utilisateur se déplace avec la couche Control active. Il reste sur la notification, elle reste active.
    ///     L'utilisateur continue à se déplacer et quitte la notification. Il arrive sur un trade et commence la couche interaction, il peut faire ses actions et rester dessus.
    ///     Il continue à se déplacer, la notification passe Désactivé et est affiché comme en Pause, le joueur aura accès à quelques actions mais se sera compté comme un ECHEC.
    /// 
    /// </summary>
    public class PriorityManager : MonoBehaviour
    {
        /// <summary>
        /// Holds one participant's settings and runtime state. Every constructor registers the new
        /// instance in the manager's allPriorityState list, so PriorityManager.Instance must be
        /// reachable when a state is created.
        /// </summary>
        [Serializable]
        public class PriorityState
        {
            /// <summary>
            /// Each value is a single bit, so a state can sit on several layers at once. The eight
            /// bits fill the byte stored in layer and match the eight slots of curMaxPriorityLevel.
            /// </summary>
            [Flags]
            public enum Layer
            {
                None = 0,
                General = 1,
                Control = 1 << 1,
                Gui = 1 << 2,
                Interaction = 1 << 3,
                User0 = 1 << 4,
                User1 = 1 << 5,
                User2 = 1 << 6,
                User3 = 1 << 7
            }

            //Behaviour
            public enum SameLevelAlreadyHere
            {
                /// <summary>
                /// Used when a request's priority equals the current maximum on its layers: Nothing
                /// drops the request, Wait keeps it queued for a later Update, and Launch activates
                /// it beside the existing holder.
                /// </summary>
                Nothing,
                Wait,
                Launch
            }

            /// <summary>
            /// Used when the request's priority is below the current maximum: Nothing drops it and
            /// Wait keeps it queued. A kept request is only examined again on an Update where
            /// needUpdate has been set once more, for instance by another AddFocus or RemoveFocus.
            /// </summary>
            public enum HigherLevelAlreadyHere
            {
                Nothing,
                Wait
            }

            /// <summary>
            /// Decides what an admitted state does once a higher blocking priority appears on its
            /// layers. Hide clears active but keeps the state in the active list, so it resumes
            /// when the maximum falls. Stay leaves its active flag untouched. Kill removes it from
            /// the active list, so it needs a new TryTakeFocus.
            /// </summary>
            public enum HigherLevelComming
            {
                Hide,
                Stay,
                Kill
            }


            public string name;
            public int priority;
            public SameLevelAlreadyHere sameLevelAlreadyHere;
            public HigherLevelAlreadyHere higherLevelAlreadyHere;
            public HigherLevelComming higherLevelComming;

            //State
            public bool active;
            /// <summary>
            /// When false, the state can still become active, but UpdateMaxPriority and the
            /// admission step never count its priority, so it never pauses or rejects others.
            /// </summary>
            public bool canBlockOthers = true;
            /// <summary>
            /// Bit set of Layer values. The constructors OR into it, so it starts from zero and the
            /// General bit is added only by the name-only constructor.
            /// </summary>
            public byte layer;
            /// <summary>
            /// Names of whoever currently locks this state; any entry makes CanBeUse false even
            /// while active. Lock ignores a repeated name, so one Unlock per name frees it.
            /// </summary>
            protected List<string> lockerList = new List<string>();
            
                        
            /// <summary>
            /// Defaults are the General layer and priority 5; the request is dropped when an equal
            /// or higher level is present, and the state hides when outranked.
            /// </summary>
            public PriorityState(string name)
            {
                this.name = name;
                this.layer |= (byte)Layer.General;
                this.priority = 5;
                this.sameLevelAlreadyHere = SameLevelAlreadyHere.Nothing;
                this.higherLevelAlreadyHere = HigherLevelAlreadyHere.Nothing;
                this.higherLevelComming = HigherLevelComming.Hide;

                PriorityManager.Instance.allPriorityState.Add(this);
            }

            public PriorityState(string name, int priority, Layer layer)
            {
                this.name = name;
                this.layer |= (byte)layer;
                this.priority = priority;
                this.sameLevelAlreadyHere = SameLevelAlreadyHere.Nothing;
                this.higherLevelAlreadyHere = HigherLevelAlreadyHere.Nothing;
                this.higherLevelComming = HigherLevelComming.Hide;

                PriorityManager.Instance.allPriorityState.Add(this);
            }

            public PriorityState(string name, int priority, Layer layer, SameLevelAlreadyHere sameLevelAlreadyHere, HigherLevelAlreadyHere higherLevelAlreadyHere, HigherLevelComming higherLevelComming)
            {
                this.name = name;
                this.layer |= (byte)layer;
                this.priority = priority;
                this.sameLevelAlreadyHere = sameLevelAlreadyHere;
                this.higherLevelAlreadyHere = higherLevelAlreadyHere;
                this.higherLevelComming = higherLevelComming;

                PriorityManager.Instance.allPriorityState.Add(this);
            }

            public PriorityState(string name, int priority, Layer layer, SameLevelAlreadyHere sameLevelAlreadyHere, HigherLevelAlreadyHere higherLevelAlreadyHere, HigherLevelComming higherLevelComming, bool canBlockOthers)
            {
                this.name = name;
                this.layer |= (byte)layer;
                this.priority = priority;
                this.sameLevelAlreadyHere = sameLevelAlreadyHere;
                this.higherLevelAlreadyHere = higherLevelAlreadyHere;
                this.higherLevelComming = higherLevelComming;
                this.canBlockOthers = canBlockOthers;

                PriorityManager.Instance.allPriorityState.Add(this);
            }
            
            public void AddToLayer(Layer layer)
            {
                this.layer |= (byte)layer;
            }

            /// <summary>
            /// Only queues a request. active stays false until the next Update admits the state and
            /// finds its priority at or above the maximum of its layers.
            /// </summary>
            public void TryTakeFocus()
            {
                PriorityManager.Instance.AddFocus(this);
            }

            /// <summary>
            /// Clears active at once and withdraws the state from both manager lists. The manager
            /// recomputes maxima immediately and flags an update, so paused states can be
            /// reactivated on the next frame.
            /// </summary>
            public void LeaveFocus()
            {
                this.active = false;
                PriorityManager.Instance.RemoveFocus(this);
            }

            /// <summary>
            /// Both conditions are needed: a state can be in the active list yet paused, and an
            /// active state may still be locked.
            /// </summary>
            public bool CanBeUse()
            {
                return this.active && (lockerList.Count == 0);
            }

            public void Lock(string lockerName)
            {
                if (!lockerList.Contains(lockerName))
                {
                    lockerList.Add(lockerName);
                }
            }

            public void Unlock(string lockerName)
            {
                lockerList.Remove(lockerName);
            }

            public void ResetLocker()
            {
                lockerList.Clear();
            }

            public bool IsLocked()
            {
                return lockerList.Count > 0;
            }

            public bool IsLockedBy(string lockerName)
            {
                if (lockerList.Contains(lockerName))
                {
                    return true;
                }
                return false;
            }

        }
        


        public const string PriorityManagerTraceCategory = "PriorityManager";
        public const string PriorityManagerStatesTraceCategory = "PriorityManagerStates";

        public static PriorityManager Instance
        {
            get
            {
                return SingletonSceneGameObjectWithComponent<PriorityManager>.Instance;
            }
        }

        public static void DestroyInstance()
        {
            SingletonSceneGameObjectWithComponent<PriorityManager>.DestroyInstance();
        }

        /// <summary>
        /// Every registered state; used by the trace display and by RemovePriorityState.
        /// </summary>
        protected List<PriorityState> allPriorityState = new List<PriorityState>();

        /// <summary>
        /// Requests not yet admitted; those set to Wait stay here between updates.
        /// </summary>
        protected List<PriorityState> curFocusRequest = new List<PriorityState>();
        /// <summary>
        /// Admitted states, whether currently active or paused by Hide or Stay.
        /// </summary>
        protected List<PriorityState> curActivePriorizers = new List<PriorityState>();
        
        /// <summary>
        /// Highest blocking priority for each layer bit, or -1 after UpdateMaxPriority for a layer
        /// with no blocking admitted state.
        /// </summary>
        protected int[] curMaxPriorityLevel = new int[8];
        
        public bool tracing = false;

        /// <summary>
        /// Registers both trace categories and the on-screen drawer for the states category;
        /// OnDestroy undoes these registrations.
        /// </summary>
        void Awake()
        {
            Trace.AddTraceCategory(PriorityManagerTraceCategory);
            Trace.AddTraceCategory(PriorityManagerStatesTraceCategory);
            TracesManager.Instance.AddTraceCategoryOnGUI(PriorityManagerStatesTraceCategory, new TracesManager.OnTracesGUI(OnTracesGUI));
        }

        void OnDestroy()
        {
            if (TracesManager.Instance != null)
            {
                TracesManager.Instance.RemoveTraceCategoryOnGUI(PriorityManagerStatesTraceCategory, new TracesManager.OnTracesGUI(OnTracesGUI));
            }
            Trace.RemoveTraceCategory(PriorityManagerStatesTraceCategory);
            Trace.RemoveTraceCategory(PriorityManagerTraceCategory);
        }

        /// <summary>
        /// Draws two columns inside rect. The left column lists every registered state. The right
        /// column lists admitted states, green when active and yellow when paused, followed by
        /// waiting requests in blue. Each set layer bit is shown as its index, so a state on Gui
        /// alone prints [2]. GUI.color is restored at the end.
        /// </summary>
        void OnTracesGUI(Rect rect)
        {

            float curY = 0;
            float stepY = 25;
            Color backup = GUI.color;

            GUI.color = Color.white;
            curY = 0;
            GUI.Label(new Rect(0, curY, rect.width * 0.5f, 24), "--- All referenced Priority State ---");
            curY += stepY;
            for (int i = 0; i < allPriorityState.Count; i++)
            {
                PriorityState prioritarySate = allPriorityState[i];
                string curString = prioritarySate.name + " - " + prioritarySate.priority + " - " + "Layer : ";
                for (int j = 0; j < 8; j++)
                {
                    if ((prioritarySate.layer & (1 << j)) == (1 << j))
                    {
                        curString += "[" + j + "]";
                    }
                }
                GUI.Label(new Rect(0, curY, rect.width * 0.5f, 24), " " + curString);
                curY += stepY;
            }

            GUI.color = Color.white;
            curY = 0;
            GUI.Label(new Rect(rect.width * 0.5f, curY, rect.width * 0.5f, 24), "--- Active Priority State ---");
            curY += stepY;
            for (int i = 0; i < curActivePriorizers.Count; i++)
            {
                PriorityState prioritarySate = curActivePriorizers[i];
                string curString = prioritarySate.name + " - " + prioritarySate.priority + " - " + ((prioritarySate.canBlockOthers) ? "" : "Not Blocking ") + "- " +  "Layer : ";
                for (int j = 0; j < 8; j++)
                {
                    if ((prioritarySate.layer & (1 << j)) == (1 << j))
                    {
                        curString += "[" + j + "]";
                    }
                }
                GUI.color = (prioritarySate.active)? Color.green : Color.yellow;
                GUI.Label(new Rect(rect.width * 0.5f, curY, rect.width * 0.5f, 24), curString + (((prioritarySate.active)) ? " - Active" : " - Paused"));
                curY += stepY;
            }

            for (int i = 0; i < curFocusRequest.Count; i++)
            {
                PriorityState prioritarySate = curFocusRequest[i];
                string curString = prioritarySate.name + " - " + prioritarySate.priority + " - " + "Layer : ";
                for (int j = 0; j < 8; j++)
                {
                    if ((prioritarySate.layer & (1 << j)) == (1 << j))
                    {
                        curString += "[" + j + "]";
                    }
                }
                GUI.color = Color.blue;
                GUI.Label(new Rect(rect.width * 0.5f, curY, rect.width * 0.5f, 24), curString + " - Not active & Waiting");
                curY += stepY;
            }

            GUI.color = backup;
        }

        /// <summary>
        /// Set by any change to the lists; Update does nothing while it is false.
        /// </summary>
        protected bool needUpdate = false;
        void Update()
        {
            if (!needUpdate)
            {
                return;
            }

            // Maxima are rebuilt from the active list before requests are judged, so states
            // removed since the last update no longer block.
            UpdateMaxPriority();
            if(tracing) Trace.Warning(PriorityManagerTraceCategory, "REQUEST COUNT : " + curFocusRequest.Count);
            
            List<PriorityState> toRemove = new List<PriorityState>();
            for (int i = 0; i < curFocusRequest.Count; i++)
            {
                PriorityState request = curFocusRequest[i];
                int curMaxPriorityForLayer = GetMaxPriority(request.layer);

                bool mustBeRemove = true;
                if(tracing) Trace.Warning(PriorityManagerTraceCategory, " TREATING : " + request.name + " request");

                // A request that was already admitted is simply removed from the queue.
                if (!curActivePriorizers.Contains(request))
                {

                    // Strictly higher wins. When the request blocks, its priority is written into
                    // curMaxPriorityLevel at once, so later requests in the same pass compare
                    // against it. With Gui at 5, a request of 10 is admitted and raises Gui to 10,
                    // and a following request of 8 on Gui then counts as outranked.
                    if (request.priority > curMaxPriorityForLayer)
                    {
                        if (tracing) Trace.Log(PriorityManagerTraceCategory, "Add Active List :" + request.name);
                        curActivePriorizers.Add(request);
                        if (request.canBlockOthers)
                        {
                            SetMaxPriority(request.layer, request.priority);
                        }
                    }
                    else if(request.priority == curMaxPriorityForLayer)
                    { 
                        // Launch admits the request without raising the maximum, which already
                        // equals its priority.
                        if (request.sameLevelAlreadyHere == PriorityState.SameLevelAlreadyHere.Launch)
                        {
                            if (tracing) Trace.Log(PriorityManagerTraceCategory, "Add Active List :" + request.name);
                            curActivePriorizers.Add(request);
                        }
                        else if (request.sameLevelAlreadyHere == PriorityState.SameLevelAlreadyHere.Wait)
                        {
                            mustBeRemove = false;
                        }
                    }
                    else
                    {
                        if (request.higherLevelAlreadyHere == PriorityState.HigherLevelAlreadyHere.Wait)
                        {
                            mustBeRemove = false;
                        }
                    }
                }

                // Requests in the Nothing cases also reach this point and are dropped without
                // being admitted.
                if (mustBeRemove)
                {
                    if (tracing) Trace.Log(PriorityManagerTraceCategory, "remove de la request list :" + request.name);
                    toRemove.Add(request);
                }
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                curFocusRequest.Remove(toRemove[i]);
            }

            toRemove.Clear();
            // Cleared before the second pass, so that a Kill below can request another pass for
            // the next frame.
            needUpdate = false;

            for (int i = 0; i < curActivePriorizers.Count; i++)
            {
                PriorityState priorizer = curActivePriorizers[i];
                int curMaxPriorityForLayer = GetMaxPriority(priorizer.layer);

                if(tracing) Trace.Log(PriorityManagerTraceCategory, "---- TREATING :" + priorizer.name);

                // A state on several layers is judged against the highest maximum among them. Ties
                // count as active, so two Launch states of equal priority both run.
                if (priorizer.priority >= curMaxPriorityForLayer)
                {
                    //ACTIVE
                    if (tracing) Trace.Log(PriorityManagerTraceCategory, "ACTIVE:" + priorizer.name);
                    priorizer.active = true;
                }
                else if (priorizer.higherLevelComming != PriorityState.HigherLevelComming.Stay)
                {
                    //Un-Actife
                    if (tracing) Trace.Log(PriorityManagerTraceCategory, "UN-ACTIVE:" + priorizer.name);
                    // Hide and Kill both pause the state; Stay skips this branch and keeps
                    // whatever active value it had.
                    priorizer.active = false;
                    if (priorizer.higherLevelComming == PriorityState.HigherLevelComming.Kill)
                    {
                        if (tracing) Trace.Log(PriorityManagerTraceCategory, "Remove Active List :" + priorizer.name);
                        // Killed states leave the active list after the loop. needUpdate forces a
                        // new pass because a killed state may still hold the maximum on another of
                        // its layers.
                        toRemove.Add(priorizer);
                        needUpdate = true;
                    }
                }
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                curActivePriorizers.Remove(toRemove[i]);
            }
        }
        
        /// <summary>
        /// Adds the state to the registry and schedules an update; it does not request focus.
        /// </summary>
        public void AddPriorityState(PriorityState priorityState)
        {
            allPriorityState.Add(priorityState);
            needUpdate = true;
        }

        /// <summary>
        /// Drops the state from the registry and from both the queue and the active list, then
        /// schedules an update so paused states can resume.
        /// </summary>
        public void RemovePriorityState(PriorityState priorityState)
        {
            allPriorityState.Remove(priorityState);
            if (Instance == null)
            {
                return;
            }

            Instance.curActivePriorizers.Remove(priorityState);
            Instance.curFocusRequest.Remove(priorityState);
            needUpdate = true;
        }

        /// <summary>
        /// Checks only membership of the active list, so a paused state still returns true;
        /// CanBeUse on the state also checks the active flag and the locks.
        /// </summary>
        public bool CanUse(PriorityState priorityState)
        {
            return curActivePriorizers.Contains(priorityState);
        }

        /// <summary>
        /// Ignores a state that is already queued or admitted, so repeated TryTakeFocus calls do
        /// not create duplicate entries.
        /// </summary>
        public void AddFocus(PriorityState priorityState)
        {
            if (!curFocusRequest.Contains(priorityState) && !curActivePriorizers.Contains(priorityState) )
            {
                if (tracing) Trace.Log(PriorityManagerTraceCategory, "Add To Request List :" + priorityState.name);
                needUpdate = true;
                curFocusRequest.Add(priorityState);
            }
        }

        /// <summary>
        /// Returns the highest stored maximum among the bits set in layer, or -1 when layer has no
        /// bits. Example: with Control|Gui, a maximum of 3 on Control and 7 on Gui gives 7.
        /// </summary>
        public int GetMaxPriority(byte layer)
        {
            int maxPriority = -1;

            for (byte i = 0; i < 8; ++i)
            {
                if ((layer & (1 << i)) == (1 << i) && curMaxPriorityLevel[i] > maxPriority)
                {
                    maxPriority = curMaxPriorityLevel[i];
                }
            }

            return maxPriority;
        }

        /// <summary>
        /// Only raises slots and never lowers them; slots are lowered only through
        /// UpdateMaxPriority.
        /// </summary>
        public void SetMaxPriority(byte layer, int priority)
        {
            for (int i = 0; i < 8; ++i)
            {
                if ((layer & (1 << i)) == (1 << i) && priority > curMaxPriorityLevel[i])
                {
                    curMaxPriorityLevel[i] = priority;
                }
            }
        }

        /// <summary>
        /// Rebuilds each of the eight slots from scratch as the highest priority among blocking
        /// admitted states on that bit, paused ones included. Slots with no such state are left at
        /// -1.
        /// </summary>
        public void UpdateMaxPriority()
        {
            int maxPriority = -1;
            for (int i = 0; i < 8; ++i)
            {
                maxPriority = -1;
                for (int j = 0; j < curActivePriorizers.Count; j++)
                {
                    PriorityState priorityState = curActivePriorizers[j];

                    if ((priorityState.layer & (1 << i)) == (1 << i) && priorityState.canBlockOthers && priorityState.priority > maxPriority)
                    {
                        maxPriority = priorityState.priority;
                    }
                }
                curMaxPriorityLevel[i] = maxPriority;
            }
        }

        /// <summary>
        /// Unlike AddFocus, this recomputes maxima at once, so GetMaxPriority is current right
        /// after the call.
        /// </summary>
        public void RemoveFocus(PriorityState priorityState)
        {
            if (curFocusRequest.Contains(priorityState) || curActivePriorizers.Contains(priorityState))
            {
                if (tracing) Trace.Log(PriorityManagerTraceCategory, "Remove Active et Request List :" + priorityState.name);
                if (tracing) Trace.Log(PriorityManagerTraceCategory, "UN-ACTIVE:" + priorityState.name);
                needUpdate = true;   
                curFocusRequest.Remove(priorityState);
                curActivePriorizers.Remove(priorityState);
                UpdateMaxPriority();
            }
        }
    }
}
