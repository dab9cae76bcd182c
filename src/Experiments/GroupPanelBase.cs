/*
 * Holds the state shared by the group detail panels and decides when they refresh. LoadGroup
 * stores the group, the participant detail map and the current participant, computes IsAdmin for
 * the signed-in user and marks the view as needing a refresh. LayoutRootControl then calls the
 * subclass's RefreshView once and clears that mark. The constructor stores two callbacks that
 * subclasses call after server replies.
 */
using System;
using System.Collections.Generic;
using TELNOTIA;
using Acoustics.Charting;
using Controls;

namespace Experiments
{
    /// <summary>
    /// پایه پنل‌های نمایش جزییات گروه‌های آزمایشگاهی
    /// </summary>
    abstract class GroupPanelBase : ScreenBase
    {
        protected StudyGroupTable Group;
        protected Dictionary<string, ParticipantDetailTable> ParticipantDetails;
        protected ParticipantTable CurrentParticipant;

        public abstract void RefreshView();
        /// <summary>
        /// Set only in LoadGroup, from the group's admin check for the signed-in user.
        /// </summary>
        protected bool IsAdmin;

        /// <summary>
        /// Filled from the constructor's onGroupDetailCallback and onGroupModeChanged arguments
        /// respectively.
        /// </summary>
        protected Action<bool> OnBusyChanged;
        protected Action OnClosed;
        /// <summary>
        /// Starts true, so the first layout refreshes; RefreshView implementations read Group, so
        /// LoadGroup must run before that first layout.
        /// </summary>
        protected bool NeedsRefresh = true;

        /// <summary>
        /// گروه جاری
        /// </summary>
        public StudyGroupTable CurrentGroup
        {
            get { return Group; }
        }

        public GroupPanelBase(PanelHost retFunc, TransitionBase retInts, Action<bool> onGroupDetailCallback, Action onGroupModeChanged) : base(retFunc, retInts)
        {
            OnBusyChanged = onGroupDetailCallback;
            OnClosed = onGroupModeChanged;
        }

        /// <summary>
        /// چیدمان کنترل اصلی و بازنشانی در بار اول
        /// </summary>
        public override void LayoutRootControl()
        {
            base.LayoutRootControl();
            if (NeedsRefresh)
                RefreshView();
            // Cleared after every layout, so later layouts skip RefreshView until LoadGroup sets
            // the flag again.
            NeedsRefresh = false;
        }

        /// <summary>
        /// قبل از بروزرسانی جزییات گروه
        /// </summary>
        public virtual void LoadGroup(StudyGroupTable group, Dictionary<string, ParticipantDetailTable> participantsDetails, ParticipantTable participant)
        {
            Group = group;
            ParticipantDetails = participantsDetails;
            CurrentParticipant = participant;
            NeedsRefresh = true;
            // Computed after Group is assigned, from the signed-in user's username.
            IsAdmin = group.IsAdmin(AppConfig.GetCurrentUser().Username);
        }
    }
}
