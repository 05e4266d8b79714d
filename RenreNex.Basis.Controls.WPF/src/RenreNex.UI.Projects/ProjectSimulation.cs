/*
 * Derives a set of boolean flags for a project's simulation (busy, can stop, run, save, export,
 * open and reset, popup open, locked, simulating, result available) from the form, the model host
 * and the simulation session, and runs the commands those flags gate. Model, node, session, popup
 * and run events reach the On… handlers, which call Update methods in a fixed order; each Update
 * computes a value and passes it to its Set method, which stores it and raises the matching change
 * event only when it differs. Subscribers are added and removed through lock-free compare-and-swap
 * loops on the delegate fields. The commands check the cached flags, then compile and start a
 * simulation job, stop or reload the session, or fill popups built from resource strings and the
 * parameter controls. Export writes four files from embedded templates, replacing placeholders
 * with assembly references, the library directory or the current simulation times.
 */
using App.Selection;
using Collections;
using App.Tree;
using Bindings;
using Microsoft.Win32;
using Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using RenreNex.Lang.Simulations;
using RenreNex.UI.Utils;

namespace RenreNex.UI.Projects
{
    /// <summary>
    /// Реализует функции моделирования текущего проекта.
    /// </summary>
    public partial class ProjectSimulation
    {
        /// <summary>
        /// Хранит заголовок окна диалога для открытия проекта.
        /// </summary>
        private static readonly string openTitle;

        /// <summary>
        /// Хранит заголовок окна диалога для сохранения проекта.
        /// </summary>
        private static readonly string saveTitle;

        /// <summary>
        /// Хранит заголовок окна диалога для экспорта проекта.
        /// </summary>
        private static readonly string exportTitle;

        /// <summary>
        /// Хранит заголовок окна диалога для экспорта прикладной модели Qualeto.
        /// </summary>
        private static readonly string exportApplicationTitle;

        /// <summary>
        /// Хранит заголовок окна диалога для уведомления,
        /// что прикладная модель Qualeto успешно экспортирована.
        /// </summary>
        private static readonly string exportApplicationDoneTitle;

        /// <summary>
        /// Хранит заголовок окна диалога для запуска проекта.
        /// </summary>
        private static readonly string runTitle;

        /// <summary>
        /// Хранит текст вопроса о сбросе моделирования.
        /// </summary>
        private static readonly string resetText;

        /// <summary>
        /// Хранит текст для сообщения о том, что диаграмма пуста.
        /// </summary>
        private static readonly string emptyText;

        /// <summary>
        /// Хранит текст для сообщения о том, что превышены ограничения.
        /// </summary>
        private static readonly string limitationsExceededText;

        /// <summary>
        /// Хранит текст для сообщения о том, что моделирование не может быть выполнено.
        /// </summary>
        private static readonly string simulationUnresolvedText;

        /// <summary>
        /// Хранит форму проекта.
        /// </summary>
        private ProjectForm form;

        /// <summary>
        /// Хранит владельца модели.
        /// </summary>
        private IModelHost modelHost;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется форма проекта.
        /// </summary>
        private EventHandler formChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется модель.
        /// </summary>
        private EventHandler modelChanged;

        /// <summary>
        /// Хранит синхронизатор действий User Interface.
        /// </summary>
        private UiDispatcher dispatcher;

        /// <summary>
        /// Хранит сеанс моделирования проекта.
        /// </summary>
        private SimulationRun session;

        /// <summary>
        /// Хранит признак IsBusy.
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// Хранит признак CanStop.
        /// </summary>
        private bool canStop;

        /// <summary>
        /// Хранит признак CanRun.
        /// </summary>
        private bool canRun;

        /// <summary>
        /// Хранит признак CanSave.
        /// </summary>
        private bool canSave;

        /// <summary>
        /// Хранит признак CanExport.
        /// </summary>
        private bool canExport;

        /// <summary>
        /// Хранит признак CanExportApplication.
        /// </summary>
        private bool canExportApplication;

        /// <summary>
        /// Хранит признак CanOpen.
        /// </summary>
        private bool canOpen;

        /// <summary>
        /// Хранит признак CanReset.
        /// </summary>
        private bool canReset;

        /// <summary>
        /// Хранит признак IsPopupOpen.
        /// </summary>
        private bool isPopupOpen;

        /// <summary>
        /// Хранит признак IsLocked.
        /// </summary>
        private bool isLocked;

        /// <summary>
        /// Хранит признак IsSimulating.
        /// </summary>
        private bool isSimulating;

        /// <summary>
        /// Хранит признак IsResultAvailable.
        /// </summary>
        private bool isResultAvailable;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак IsBusy.
        /// </summary>
        private EventHandler busyChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак CanStop.
        /// </summary>
        private EventHandler stopChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак CanRun.
        /// </summary>
        private EventHandler runChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак CanSave.
        /// </summary>
        private EventHandler saveChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак CanExport.
        /// </summary>
        private EventHandler exportChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак CanExportApplication.
        /// </summary>
        private EventHandler exportApplicationChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак CanOpen.
        /// </summary>
        private EventHandler openChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак CanReset.
        /// </summary>
        private EventHandler resetChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак IsPopupOpen.
        /// </summary>
        private EventHandler popupOpenChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак IsLocked.
        /// </summary>
        private EventHandler lockChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак IsSimulating.
        /// </summary>
        private EventHandler simulatingChanged;

        /// <summary>
        /// Хранит обработчик для события, когда изменяется признак IsResultAvailable.
        /// </summary>
        private EventHandler resultAvailableChanged;

        /// <summary>
        /// Runs once, before the type is first used, and fills all ten localized texts; because the
        /// fields are static and readonly, every instance shares these strings and nothing can
        /// change them afterwards.
        /// </summary>
        static ProjectSimulation()
        {
            // A ResourceManager built from a Type looks for resources named after that type's full
            // name in the type's own assembly; GetString returns null for a key it cannot find,
            // and that null is what the dialog titles and popups would then receive.
            ResourceManager rm = new ResourceManager(typeof(ProjectSimulation));

            openTitle = rm.GetString("openTitle");
            saveTitle = rm.GetString("saveTitle");
            exportTitle = rm.GetString("exportTitle");
            exportApplicationTitle = rm.GetString("exportApplicationTitle");
            exportApplicationDoneTitle = rm.GetString("exportApplicationDoneTitle");
            runTitle = rm.GetString("runTitle");
            resetText = rm.GetString("resetText");
            emptyText = rm.GetString("emptyText");
            limitationsExceededText = rm.GetString("limitationsExceededText");
            simulationUnresolvedText = rm.GetString("simulationUnresolvedText");
        }

        /// <summary>
        /// Возвращает форму проекта.
        /// </summary>
        public ProjectForm Form()
        {
            // Returns the stored reference as it is; it is null until SetForm is given a form.
            return form;
        }

        /// <summary>
        /// Задает форму проекта.
        /// </summary>
        public void SetForm(ProjectForm value)
        {
            // The comparison means that setting the current form again calls neither A nor a and
            // changes nothing.
            if (form != value)
            {
                // A is called while form still holds the previous value, and a only after the new
                // one is stored; swapping these lines would change which form each of them sees.
                A(EventArgs.Empty);
                form = value;
                a(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Подписывает обработчик на изменение формы проекта.
        /// </summary>
        public void AddFormChanged(EventHandler value)
        {
            EventHandler head;
            // The field is read once before the loop; each retry uses the value CompareExchange
            // returned rather than reading the field again.
            EventHandler tmp = formChanged;

            // The combined delegate is stored only if the field still holds the list that was
            // read; if another thread replaced it in between, CompareExchange returns that newer
            // list and the loop retries with it, so no concurrent subscription is lost.
            do
            {
                head = tmp;
                // Delegate.Combine builds a new invocation list and leaves head untouched, so a
                // list that another thread is raising is never altered; combining with a null head
                // simply returns value.
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref formChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Отписывает обработчик от изменения формы проекта.
        /// </summary>
        public void RemoveFormChanged(EventHandler value)
        {
            EventHandler head;
            // Same compare-and-swap loop as AddFormChanged, used here to take a handler out of the
            // list.
            EventHandler tmp = formChanged;

            do
            {
                head = tmp;
                // Delegate.Remove drops the last occurrence of value; if it is not subscribed the
                // same list comes back, and removing the only handler yields null.
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref formChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Подписывает обработчик на изменение модели.
        /// </summary>
        public void AddModelChanged(EventHandler value)
        {
            EventHandler head;
            // Same lock-free pattern as AddFormChanged, applied to the model-change list.
            EventHandler tmp = modelChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref modelChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Отписывает обработчик от изменения модели.
        /// </summary>
        public void RemoveModelChanged(EventHandler value)
        {
            EventHandler head;
            // Removal uses the same retry loop, so a concurrent Add on this list is not
            // overwritten.
            EventHandler tmp = modelChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref modelChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Проверяет, доступен ли узел модели для редактирования.
        /// </summary>
        private Boolean CanEditNode(ModelSource value)
        {
            // An invalid source counts as editable at once, without consulting the host; a valid
            // one needs a host, a non-null result from A() and IsDetermined on that result, and
            // the method returns false at the first check that fails.
            if (!value.IsValid)
            {
                return true;
            }

            if (modelHost == null)
            {
                return false;
            }

            // A() is called afresh for each check rather than kept in a local, so both checks read
            // whatever it returns at that moment.
            if (modelHost.A() == null)
            {
                return false;
            }

            if (!modelHost.A().IsDetermined)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// UpdateBusy comes first because UpdateCanSave copies isBusy and UpdateSimulating requires
        /// it; in another order both would read the previous busy value.
        /// </summary>
        private void OnModelStateChanged(Object sender, EventArgs e)
        {
            UpdateBusy();
            UpdateCanSave();
            UpdateSimulating();
        }

        /// <summary>
        /// A session change can alter IsRunning, the current document and the current entry, so
        /// busy, run, save, open, reset and simulating are recomputed; the stop and export flags
        /// are not refreshed here.
        /// </summary>
        private void OnSessionChanged(Object sender, EventArgs e)
        {
            UpdateBusy();
            UpdateCanRun();
            UpdateCanSave();
            UpdateCanOpen();
            UpdateCanReset();
            UpdateSimulating();
        }

        /// <summary>
        /// UpdateLocked also reads session.IsOpen, so a popup change refreshes both the popup flag
        /// and the lock flag.
        /// </summary>
        private void OnPopupStateChanged(Object sender, EventArgs e)
        {
            UpdatePopupOpen();
            UpdateLocked();
        }

        /// <summary>
        /// The lock flag also depends on IsClosable, which this event refreshes without touching
        /// the popup flag.
        /// </summary>
        private void OnLockStateChanged(Object sender, EventArgs e)
        {
            UpdateLocked();
        }

        /// <summary>
        /// A model change is the handler that also refreshes the stop and export flags, besides the
        /// busy-dependent ones.
        /// </summary>
        private void OnModelChanged(Object sender, ModelChangedArgs e)
        {
            UpdateBusy();
            UpdateCanStop();
            UpdateCanSave();
            UpdateCanExport();
            UpdateSimulating();
        }

        /// <summary>
        /// An added node can change whether the document is resolved, so export is recomputed along
        /// with the busy-dependent flags.
        /// </summary>
        private void OnNodeAdded(Object sender, ModelNodeArgs e)
        {
            UpdateBusy();
            UpdateCanSave();
            UpdateCanExport();
            UpdateSimulating();
        }

        /// <summary>
        /// Removal recomputes only busy and the two flags derived from it.
        /// </summary>
        private void OnNodeRemoved(Object sender, ModelNodeArgs e)
        {
            UpdateBusy();
            UpdateCanSave();
            UpdateSimulating();
        }

        /// <summary>
        /// Selection also refreshes the stop flag, which depends on whether the current document
        /// has a job.
        /// </summary>
        private void OnNodeSelected(Object sender, ModelNodeArgs e)
        {
            UpdateBusy();
            UpdateCanStop();
            UpdateCanSave();
            UpdateSimulating();
        }

        /// <summary>
        /// Deselection recomputes the same flags as selection.
        /// </summary>
        private void OnNodeDeselected(Object sender, ModelNodeArgs e)
        {
            UpdateBusy();
            UpdateCanStop();
            UpdateCanSave();
            UpdateSimulating();
        }

        /// <summary>
        /// A node change recomputes busy first, then the save and simulating flags derived from it.
        /// </summary>
        private void OnNodeChanged(Object sender, ModelNodeArgs e)
        {
            UpdateBusy();
            UpdateCanSave();
            UpdateSimulating();
        }

        /// <summary>
        /// Content changes are handled like node changes: busy first, then save and simulating.
        /// </summary>
        private void OnContentChanged(Object sender, EventArgs e)
        {
            UpdateBusy();
            UpdateCanSave();
            UpdateSimulating();
        }

        /// <summary>
        /// Only the open and reset flags are recomputed when a run finishes; both are false while
        /// session.IsRunning is true.
        /// </summary>
        private void OnRunFinished(Object sender, RunFinishedArgs e)
        {
            UpdateCanOpen();
            UpdateCanReset();
        }

        /// <summary>
        /// A stopped run refreshes the same two flags as a finished one.
        /// </summary>
        private void OnRunStopped(Object sender, RunStoppedArgs e)
        {
            UpdateCanOpen();
            UpdateCanReset();
        }

        /// <summary>
        /// A failed run also refreshes only open and reset.
        /// </summary>
        private void OnRunFailed(Object sender, RunFailedArgs e)
        {
            UpdateCanOpen();
            UpdateCanReset();
        }

        /// <summary>
        /// Loaded parameters are passed to the session through RefreshSession rather than used to
        /// update flags directly.
        /// </summary>
        private void OnParametersLoaded(Object sender, EventArgs e)
        {
            RefreshSession();
        }

        /// <summary>
        /// Changed parameters take the same path as loaded ones.
        /// </summary>
        private void OnParametersChanged(Object sender, EventArgs e)
        {
            RefreshSession();
        }

        /// <summary>
        /// Обновляет сеанс моделирования.
        /// </summary>
        private void RefreshSession()
        {
            // session is used without a null check, so this path requires a session to be present.
            session.Refresh();
        }

        /// <summary>
        /// Each getter returns the cached flag; the values change only through the Set methods
        /// called by the Update methods, so a getter never recomputes anything.
        /// </summary>
        public Boolean IsBusy()
        {
            return isBusy;
        }

        public Boolean CanStop()
        {
            return canStop;
        }

        /// <summary>
        /// Holds the value UpdateCanRun took from session.IsRunning at its last call.
        /// </summary>
        public Boolean CanRun()
        {
            return canRun;
        }

        /// <summary>
        /// Equals isBusy as it stood at the last UpdateCanSave.
        /// </summary>
        public Boolean CanSave()
        {
            return canSave;
        }

        public Boolean CanExport()
        {
            return canExport;
        }

        public Boolean CanExportApplication()
        {
            return canExportApplication;
        }

        /// <summary>
        /// True only after UpdateCanOpen found an entry that is loaded, a defined experiment and a
        /// session that is not running.
        /// </summary>
        public Boolean CanOpen()
        {
            return canOpen;
        }

        public Boolean CanReset()
        {
            return canReset;
        }

        public Boolean IsPopupOpen()
        {
            return isPopupOpen;
        }

        /// <summary>
        /// True only when the session was both open and closable at the last UpdateLocked.
        /// </summary>
        public Boolean IsLocked()
        {
            return isLocked;
        }

        public Boolean IsSimulating()
        {
            return isSimulating;
        }

        public Boolean IsResultAvailable()
        {
            // Set by RunSimulationAsync, ConfirmReset, UnlockSimulation and the reset popup, not
            // by an Update method.
            return isResultAvailable;
        }

        private void UpdateBusy()
        {
            // The checks return at the first match: errors in ajc, no session or document, an
            // unresolved document, or a node that CanEditNode rejects all give false.
            if (ajc == null || ajc.HasErrors)
            {
                SetBusy(false);
                return;
            }

            if (session == null || session.CurrentDocument == null)
            {
                SetBusy(false);
                return;
            }

            // While the session runs, busy simply follows IsDiagram of the current document,
            // skipping the resolution and edit checks below.
            if (session.IsRunning)
            {
                SetBusy(session.CurrentDocument.IsDiagram);
                return;
            }

            if (!session.CurrentDocument.IsResolved)
            {
                SetBusy(false);
                return;
            }

            if (!CanEditNode(session.CurrentDocument))
            {
                SetBusy(false);
                return;
            }

            if (session.IsRunning)
            {
                SetBusy(!session.CurrentDocument.IsDiagram);
                return;
            }

            // Reached only when the session is idle, the document is resolved and editable; e.g. a
            // resolved, editable document in an idle session gives true.
            SetBusy(true);
        }

        private void UpdateCanStop()
        {
            // Without a session or document nothing can be stopped.
            if (session == null || session.CurrentDocument == null)
            {
                SetCanStop(false);
                return;
            }

            // A stop is offered only for a document that already has a job and is not a diagram; a
            // diagram with a job gives false.
            if (session.CurrentDocument.HasJob)
            {
                SetCanStop(!session.CurrentDocument.IsDiagram);
                return;
            }

            SetCanStop(false);
        }

        private void UpdateCanRun()
        {
            // With a session the flag equals IsRunning, so it is true exactly while the session
            // reports a run; without one it is false.
            if (session != null)
            {
                SetCanRun(session.IsRunning);
                return;
            }

            SetCanRun(false);
        }

        private void UpdateCanSave()
        {
            // Save follows busy exactly, so this has to run after UpdateBusy, which every handler
            // here does.
            SetCanSave(isBusy);
        }

        private void UpdateCanExport()
        {
            if (session != null)
            {
                // The document must exist and be resolved; the null check comes first so
                // IsResolved is never read on null.
                SetCanExport(session.CurrentDocument != null && session.CurrentDocument.IsResolved);
                return;
            }

            SetCanExport(false);
        }

        private void UpdateCanExportApplication()
        {
            // Only the presence of a session matters for this flag.
            if (session != null)
            {
                SetCanExportApplication(true);
                return;
            }

            SetCanExportApplication(false);
        }

        private void UpdateCanOpen()
        {
            // The checks return false at the first failure: no session or entry, a running
            // session, an entry not loaded, or an experiment not defined.
            if (session == null || session.CurrentEntry == null)
            {
                SetCanOpen(false);
                return;
            }

            if (session.IsRunning)
            {
                SetCanOpen(false);
                return;
            }

            if (!session.CurrentEntry.IsLoaded)
            {
                SetCanOpen(false);
                return;
            }

            if (!session.Experiment.IsDefined)
            {
                SetCanOpen(false);
                return;
            }

            SetCanOpen(true);
        }

        private void UpdateCanReset()
        {
            // Uses the same four conditions as UpdateCanOpen, so the two flags agree whenever both
            // are computed on the same state.
            if (session == null || session.CurrentEntry == null)
            {
                SetCanReset(false);
                return;
            }

            if (session.IsRunning)
            {
                SetCanReset(false);
                return;
            }

            if (!session.CurrentEntry.IsLoaded)
            {
                SetCanReset(false);
                return;
            }

            if (!session.Experiment.IsDefined)
            {
                SetCanReset(false);
                return;
            }

            SetCanReset(true);
        }

        private void UpdatePopupOpen()
        {
            if (session != null)
            {
                // The popup flag mirrors session.IsOpen and is false without a session.
                SetPopupOpen(session.IsOpen);
                return;
            }

            SetPopupOpen(false);
        }

        private void UpdateLocked()
        {
            if (session != null)
            {
                // Both IsOpen and IsClosable are required; e.g. an open session that is not
                // closable leaves the flag false.
                SetLocked(session.IsOpen && session.IsClosable);
                return;
            }

            SetLocked(false);
        }

        private void UpdateSimulating()
        {
            // Busy, an aiw instance and results in its ResultsControl must all hold; the null
            // check precedes the member access, and isBusy is read as last stored, so UpdateBusy
            // must run first.
            SetSimulating(isBusy && aiw != null && aiw.ResultsControl.HasResults);
        }

        private void SetBusy(Boolean value)
        {
            // Raising only on an actual change keeps subscribers from being notified for
            // recomputations that give the same value.
            if (isBusy != value)
            {
                isBusy = value;
                OnBusyChanged(EventArgs.Empty);
            }
        }

        private void SetCanStop(Boolean value)
        {
            if (canStop != value)
            {
                // The body runs only when the stored flag differs from value, and a bool has two
                // states, so negating it stores exactly value; the same holds in the setters
                // below.
                canStop = !canStop;
                OnStopChanged(EventArgs.Empty);
            }
        }

        private void SetCanRun(Boolean value)
        {
            if (canRun != value)
            {
                // Negation here also leaves canRun equal to value.
                canRun = !canRun;
                OnRunChanged(EventArgs.Empty);
            }
        }

        private void SetCanSave(Boolean value)
        {
            if (canSave != value)
            {
                // Save is toggled only when it differs from value, so subscribers are told only on
                // real changes.
                canSave = !canSave;
                OnSaveChanged(EventArgs.Empty);
            }
        }

        private void SetCanExport(Boolean value)
        {
            if (canExport != value)
            {
                // Same change-only update as the other setters.
                canExport = !canExport;
                OnExportChanged(EventArgs.Empty);
            }
        }

        private void SetCanExportApplication(Boolean value)
        {
            if (canExportApplication != value)
            {
                // Stores value through negation and raises the export-application event.
                canExportApplication = !canExportApplication;
                OnExportApplicationChanged(EventArgs.Empty);
            }
        }

        private void SetCanOpen(Boolean value)
        {
            if (canOpen != value)
            {
                // Open flag update; the event is raised after the field changes, so handlers read
                // the new value.
                canOpen = !canOpen;
                OnOpenChanged(EventArgs.Empty);
            }
        }

        private void SetCanReset(Boolean value)
        {
            if (canReset != value)
            {
                // The reset flag follows the same rule: field first, then event.
                canReset = !canReset;
                OnResetChanged(EventArgs.Empty);
            }
        }

        private void SetPopupOpen(Boolean value)
        {
            if (isPopupOpen != value)
            {
                // Popup flag update, raised only on change.
                isPopupOpen = !isPopupOpen;
                OnPopupOpenChanged(EventArgs.Empty);
            }
        }

        private void SetLocked(Boolean value)
        {
            if (isLocked != value)
            {
                // Lock flag update, raised only on change.
                isLocked = !isLocked;
                OnLockChanged(EventArgs.Empty);
            }
        }

        private void SetSimulating(Boolean value)
        {
            if (isSimulating != value)
            {
                // Simulating flag update, raised only on change.
                isSimulating = !isSimulating;
                OnSimulatingChanged(EventArgs.Empty);
            }
        }

        private void SetResultAvailable(Boolean value)
        {
            if (isResultAvailable != value)
            {
                // Assigns value directly, which gives the same result as the negation in the other
                // setters.
                isResultAvailable = value;
                OnResultAvailableChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop as AddFormChanged, on the busy list; concurrent subscribers
        /// never overwrite each other's handlers.
        /// </summary>
        public void AddBusyChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = busyChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref busyChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Unsubscribes from the busy list; an unknown handler leaves the list as it was.
        /// </summary>
        public void RemoveBusyChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = busyChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref busyChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the stop flag with the same retry loop.
        /// </summary>
        public void AddStopChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = stopChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref stopChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes a stop-flag handler; removing the last one leaves the field null.
        /// </summary>
        public void RemoveStopChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = stopChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref stopChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the run flag using the compare-and-swap retry.
        /// </summary>
        public void AddRunChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = runChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref runChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes a run-flag handler with the same retry.
        /// </summary>
        public void RemoveRunChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = runChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref runChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the save flag.
        /// </summary>
        public void AddSaveChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = saveChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref saveChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes a save-flag handler.
        /// </summary>
        public void RemoveSaveChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = saveChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref saveChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the export flag.
        /// </summary>
        public void AddExportChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = exportChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref exportChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes an export-flag handler.
        /// </summary>
        public void RemoveExportChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = exportChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref exportChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the export-application flag.
        /// </summary>
        public void AddExportApplicationChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = exportApplicationChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref exportApplicationChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes an export-application handler.
        /// </summary>
        public void RemoveExportApplicationChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = exportApplicationChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref exportApplicationChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the open flag.
        /// </summary>
        public void AddOpenChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = openChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref openChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes an open-flag handler.
        /// </summary>
        public void RemoveOpenChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = openChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref openChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the reset flag.
        /// </summary>
        public void AddResetChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = resetChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref resetChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes a reset-flag handler.
        /// </summary>
        public void RemoveResetChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = resetChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref resetChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the popup flag.
        /// </summary>
        public void AddPopupOpenChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = popupOpenChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref popupOpenChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes a popup-flag handler.
        /// </summary>
        public void RemovePopupOpenChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = popupOpenChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref popupOpenChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the lock flag.
        /// </summary>
        public void AddLockChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = lockChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref lockChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes a lock-flag handler.
        /// </summary>
        public void RemoveLockChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = lockChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref lockChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the simulating flag.
        /// </summary>
        public void AddSimulatingChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = simulatingChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref simulatingChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes a simulating-flag handler.
        /// </summary>
        public void RemoveSimulatingChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = simulatingChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref simulatingChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Adds a handler for the result-available flag.
        /// </summary>
        public void AddResultAvailableChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = resultAvailableChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Combine(head, value);
                tmp = Interlocked.CompareExchange(ref resultAvailableChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Removes a result-available handler.
        /// </summary>
        public void RemoveResultAvailableChanged(EventHandler value)
        {
            EventHandler head;
            EventHandler tmp = resultAvailableChanged;

            do
            {
                head = tmp;
                EventHandler newValue = (EventHandler)Delegate.Remove(head, value);
                tmp = Interlocked.CompareExchange(ref resultAvailableChanged, newValue, head);
            }
            while (tmp != head);
        }

        /// <summary>
        /// Raises with this object as sender; with no subscribers the field is null and nothing
        /// happens. Handlers run synchronously on the thread that called the setter, and being
        /// virtual lets a derived class add behaviour.
        /// </summary>
        protected virtual void OnBusyChanged(EventArgs e)
        {
            if (busyChanged != null)
            {
                busyChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the stop event the same way as OnBusyChanged.
        /// </summary>
        protected virtual void OnStopChanged(EventArgs e)
        {
            if (stopChanged != null)
            {
                stopChanged(this, e);
            }
        }

        protected virtual void OnRunChanged(EventArgs e)
        {
            if (runChanged != null)
            {
                runChanged(this, e);
            }
        }

        protected virtual void OnSaveChanged(EventArgs e)
        {
            if (saveChanged != null)
            {
                saveChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the export event; a null list means no subscribers.
        /// </summary>
        protected virtual void OnExportChanged(EventArgs e)
        {
            if (exportChanged != null)
            {
                exportChanged(this, e);
            }
        }

        protected virtual void OnExportApplicationChanged(EventArgs e)
        {
            if (exportApplicationChanged != null)
            {
                exportApplicationChanged(this, e);
            }
        }

        protected virtual void OnOpenChanged(EventArgs e)
        {
            if (openChanged != null)
            {
                openChanged(this, e);
            }
        }

        protected virtual void OnResetChanged(EventArgs e)
        {
            if (resetChanged != null)
            {
                resetChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the popup event on the caller's thread.
        /// </summary>
        protected virtual void OnPopupOpenChanged(EventArgs e)
        {
            if (popupOpenChanged != null)
            {
                popupOpenChanged(this, e);
            }
        }

        protected virtual void OnLockChanged(EventArgs e)
        {
            if (lockChanged != null)
            {
                lockChanged(this, e);
            }
        }

        protected virtual void OnSimulatingChanged(EventArgs e)
        {
            if (simulatingChanged != null)
            {
                simulatingChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the result-available event the same way.
        /// </summary>
        protected virtual void OnResultAvailableChanged(EventArgs e)
        {
            if (resultAvailableChanged != null)
            {
                resultAvailableChanged(this, e);
            }
        }

        /// <summary>
        /// Запускает моделирование проекта в обычном режиме.
        /// </summary>
        public void Run()
        {
            // Normal mode means enableDebug is false, so GetStepInterval yields -1.
            StartSimulation(false);
        }

        /// <summary>
        /// Запускает моделирование проекта в заданном режиме.
        /// </summary>
        /// <param name="enableDebug">Если true, то включить сбор информации, которя пригодится во время отладки.</param>
        public void StartSimulation(Boolean enableDebug)
        {
            // The local function is async void so that it can be wrapped in a plain Task;
            // exceptions thrown after its first await are not reported through that task.
            async void asyncFunc()
            {
                await RunSimulationAsync(enableDebug);
            }

            Task task = new Task(asyncFunc);
            // RunSynchronously runs asyncFunc on the calling thread, and the task completes once
            // asyncFunc returns at its first pending await, so StartSimulation may return before
            // the simulation has been started.
            task.RunSynchronously();
        }

        /// <summary>
        /// Выполняет моделирование проекта в заданном режиме.
        /// </summary>
        /// <param name="enableDebug">Если true, то включить сбор информации, которя пригодится во время отладки.</param>
        private async Task RunSimulationAsync(Boolean enableDebug)
        {
            // Nothing happens unless busy is set, and then only once the form reports a saved
            // path; without a form or with an unsaved project the method ends quietly.
            if (isBusy)
            {
                String projectDocumentPath = form != null ? await form.File().GetSavedPathAsync() : null;
                if (projectDocumentPath != null)
                {
                    // The result flag is raised before compiling, so it is already true if
                    // CompileModel or Start throws.
                    SetResultAvailable(true);

                    // The test project is refreshed only for an idle session; a running one keeps
                    // its current state.
                    if (!session.IsRunning)
                    {
                        session.RefreshTestSimulationProject();
                    }

                    ModelSource documentState = session.CurrentDocument;
                    // CompileModel returns the document's existing job when it has one, so a later
                    // run reuses it instead of compiling again.
                    SimulationJob experiment = CompileModel(documentState, dispatcher, projectDocumentPath);
                    // A job that is not ready gets a full RunRequest built from the current specs;
                    // a ready one is started with only the step interval and the step limit.
                    if (!experiment.IsReady)
                    {
                        // The context carries the method and randomness converted by the mappers,
                        // plus the raw seed and times; CreateJob reads the same SpecsControl
                        // values again for its own specs.
                        SimulationContext context = new SimulationContext();
                        context.Method = MethodMapper.ToEngineMethod(aiw.SpecsControl.Method);
                        context.Randomness = RandomnessMapper.ToEngineRandomness(aiw.SpecsControl.Randomness);
                        context.RandomSeed = aiw.SpecsControl.RandomSeed;
                        context.StartTime = aiw.SpecsControl.StartTime;
                        context.StopTime = aiw.SpecsControl.StopTime;
                        context.DTime = aiw.SpecsControl.DTime;
                        // Arguments go in the order request, step interval (-1 in normal mode),
                        // step limit.
                        experiment.Start(CreateJob(context), GetStepInterval(enableDebug), GetStepLimit());
                    }
                    else
                    {
                        experiment.Start(GetStepInterval(enableDebug), GetStepLimit());
                    }
                }
            }
        }

        /// <summary>
        /// Создает задание моделирования по текущим параметрам.
        /// </summary>
        private RunRequest CreateJob(SimulationContext context)
        {
            global::Simulation.Qualeto.Method method;
            // Euler and RungeKutta2 map by name, and any other ViewState value falls through to
            // RungeKutta4.
            if (aiw.SpecsControl.Method == ViewState.Euler)
            {
                method = global::Simulation.Qualeto.Method.Euler;
            }
            else if (aiw.SpecsControl.Method == ViewState.RungeKutta2)
            {
                method = global::Simulation.Qualeto.Method.RungeKutta2;
            }
            else
            {
                method = global::Simulation.Qualeto.Method.RungeKutta4;
            }

            global::Simulation.Qualeto.GeneratorType generator;
            // SimpleWithSeed is the only case that uses RandomSeed; any value other than the two
            // simple ones selects StrongGenerator.
            if (aiw.SpecsControl.Randomness == PriorityLevel.Simple)
            {
                generator = global::Simulation.Qualeto.GeneratorType.SimpleGenerator;
            }
            else if (aiw.SpecsControl.Randomness == PriorityLevel.SimpleWithSeed)
            {
                generator = global::Simulation.Qualeto.GeneratorType.NewSimpleGeneratorWithSeed(aiw.SpecsControl.RandomSeed);
            }
            else
            {
                generator = global::Simulation.Qualeto.GeneratorType.StrongGenerator;
            }

            // Specs takes start, stop and step time in that order, followed by the method and
            // generator chosen above.
            global::Simulation.Qualeto.Specs specs = new global::Simulation.Qualeto.Specs(aiw.SpecsControl.StartTime, aiw.SpecsControl.StopTime, aiw.SpecsControl.DTime, method, generator);
            global::Simulation.Qualeto.Experiments.Experiment experiment = new global::Simulation.Qualeto.Experiments.Experiment() { Specs = specs };
            // ToArray turns the result of N() into a fixed array taken at this moment.
            global::Simulation.Qualeto.Experiments.IExperimentProvider<global::Simulation.Qualeto.Experiments.ExperimentWriter>[] providers = N().ToArray();
            // RunCount is set on the experiment and also passed to RunRequest; the caller's
            // context is passed along unchanged.
            experiment.RunCount = aiw.SimulationQueue.RunCount;
            return new RunRequest(experiment, context, aiw.SimulationQueue.IsLogging, aiw.SimulationQueue.RunCount, providers);
        }

        /// <summary>
        /// Вычисляет интервал шагов для отладки или -1, если отладка выключена.
        /// </summary>
        private int GetStepInterval(Boolean enableDebug)
        {
            // Debug mode converts the queue's TimePeriod into a whole number of steps of size
            // DTime; e.g. TimePeriod 1.0 and DTime 0.1 give 10.
            if (enableDebug)
            {
                double dt = aiw.SpecsControl.DTime;
                int steps = (int)Math.Round(aiw.SimulationQueue.TimePeriod / dt);
                // A period under half a step rounds to 0 (e.g. 0.04 / 0.1 = 0.4), and any result
                // at or below 0 is clamped to 1, so a debug interval is never zero or negative.
                if (steps <= 0)
                {
                    return 1;
                }

                return steps;
            }

            // -1 marks the interval as disabled outside debug mode.
            return -1;
        }

        /// <summary>
        /// Вычисляет предельное число шагов.
        /// </summary>
        private long GetStepLimit()
        {
            // The limit is the configured value itself, the most steps logged, whatever the
            // step. For example, 1000 gives 1000.
            return aiw.SimulationQueue.SpecsLoggingMaxCount;
        }

        /// <summary>
        /// Компилирует модель, показывая курсор ожидания.
        /// </summary>
        private SimulationJob CompileModel(ModelSource node, UiDispatcher uiDispatcher, string projectFile)
        {
            // An existing job is returned as is, with no cursor change and no use of uiDispatcher
            // or projectFile.
            if (node.HasJob)
            {
                return node.Job;
            }

            // The previous cursor is saved first and put back in finally, so it is restored even
            // when CreateJob throws; this path requires a form.
            System.Windows.Input.Cursor cursor = form.Window().Cursor;
            form.Window().Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                // CreateJob is called synchronously, so the wait cursor stays set for its whole
                // duration; ExecutionMode is passed as its default value.
                return node.CreateJob(uiDispatcher, default(ExecutionMode), projectFile);
            }
            finally
            {
                form.Window().Cursor = cursor;
            }
        }

        /// <summary>
        /// Останавливает моделирование.
        /// </summary>
        public void RequestStop()
        {
            // canStop was true at its last update only if the document had a job and was not a
            // diagram; the job is then read from the current document at call time.
            if (canStop)
            {
                session.CurrentDocument.Job.Stop();
            }
        }

        /// <summary>
        /// Передает запрос на запуск в сеанс моделирования.
        /// </summary>
        public void RequestRun()
        {
            // The call is gated by canRun, which mirrors session.IsRunning, and goes to
            // session.StopSimulation.
            if (canRun)
            {
                session.StopSimulation();
            }
        }

        /// <summary>
        /// Показывает запрос на сброс моделирования.
        /// </summary>
        public void PromptReset()
        {
            // ShowResetPopup is passed as a builder that receives the popup to fill; nothing is
            // shown unless isPopupOpen is set.
            if (isPopupOpen)
            {
                form.ShowPopup(ShowResetPopup);
            }
        }

        /// <summary>
        /// Сбрасывает моделирование.
        /// </summary>
        public void ConfirmReset()
        {
            // The project is reloaded only while isPopupOpen is set, but the result flag is
            // cleared in either case.
            if (isPopupOpen)
            {
                session.ReloadSimulationProject();
            }

            SetResultAvailable(false);
        }

        /// <summary>
        /// Обрабатывает запрос на закрытие.
        /// </summary>
        public ToggleState RequestClose()
        {
            // Off is returned on every path. When CanSave is false the unresolved message is
            // shown; otherwise Run is called if a form exists.
            ToggleState state = ToggleState.Off;
            if (!CanSave())
            {
                form.ShowPopup(ShowUnresolvedPopup);
                return state;
            }

            if (form != null)
            {
                Run();
            }

            return state;
        }

        /// <summary>
        /// Показывает окно редактирования параметров моделирования.
        /// </summary>
        public void EditParameters()
        {
            // The popup content comes from ShowParametersPopup, which both fills the fields and
            // applies accepted values.
            form.ShowPopup(ShowParametersPopup);
        }

        /// <summary>
        /// Запускает выбор папки для экспорта.
        /// </summary>
        public void BeginSelectFolder()
        {
            // Same pattern as StartSimulation: SelectFolder is async void, so the task completes
            // at its first pending await and the dialog work continues afterwards.
            Task task = new Task(SelectFolder);
            task.RunSynchronously();
        }

        /// <summary>
        /// Показывает диалог выбора папки и экспортирует проект в нее.
        /// </summary>
        public async Task ShowFolderDialogAsync()
        {
            if (form != null)
            {
                // The project must have a saved path; without one no dialog appears.
                String filePath0 = form != null ? await form.File().GetSavedPathAsync() : null;
                if (filePath0 != null)
                {
                    // OpenFolderDialog comes from Microsoft.Win32; ShowDialog returns a nullable
                    // bool, and GetValueOrDefault treats null like a cancel.
                    OpenFolderDialog dialog = new OpenFolderDialog();
                    if (dialog.ShowDialog().GetValueOrDefault())
                    {
                        // A receives the chosen folder and the saved project path, in that order.
                        A(dialog.FolderName, filePath0);
                    }
                }
            }
        }

        /// <summary>
        /// Записывает файлы проекта по шаблонам в заданную папку.
        /// </summary>
        private void WriteProjectFiles(String value, ICollection<string> externalAssemblyFiles, string externalAssemblyOutputPath)
        {
            // Each template is read from an application resource and written into the folder
            // value, joined with the platform separator; the four files are written in this order,
            // and an exception stops the rest.
            using (Stream stream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Resources/Templates/Model.csproj.template")).Stream)
            {
                string filePath = value + Path.DirectorySeparatorChar + "Model.csproj";
                // Only the project file receives the external assembly list and output path.
                WriteProjectTemplate(stream, filePath, externalAssemblyFiles, externalAssemblyOutputPath);
            }

            using (Stream stream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Resources/Templates/Run.cs.template")).Stream)
            {
                string filePath = value + Path.DirectorySeparatorChar + "Run.cs";
                // Run.cs gets the current start, stop and step times substituted.
                WriteRunTemplate(stream, filePath);
            }

            using (Stream stream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Resources/Templates/Directory.Build.props.template")).Stream)
            {
                string filePath = value + Path.DirectorySeparatorChar + "Directory.Build.props";
                // Directory.Build.props and README.txt both go through the library template, so
                // both get the library directory substituted.
                WriteLibraryTemplate(stream, filePath);
            }

            using (Stream stream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Resources/Templates/README.txt.template")).Stream)
            {
                string filePath = value + Path.DirectorySeparatorChar + "README.txt";
                WriteLibraryTemplate(stream, filePath);
            }
        }

        /// <summary>
        /// Записывает файл проекта со ссылками на внешние сборки.
        /// </summary>
        private void WriteProjectTemplate(Stream input, string outputFile, ICollection<string> externalAssemblyFiles, string externalAssemblyOutputPath)
        {
            // The lambda is applied to the whole template text; each external assembly becomes one
            // Reference line, indented four spaces and ended with a newline, in the collection's
            // order, and an empty collection replaces the placeholder with an empty string.
            Func<string, string> logic = text =>
            {
                StringBuilder builder = new StringBuilder();
                foreach (string externalAssemblyFile in externalAssemblyFiles)
                {
                    // Each path is made absolute against the directory of
                    // externalAssemblyOutputPath; e.g. libs/M.dll with /work/out/Model.csproj
                    // gives /work/out/libs/M.dll.
                    string fileRef = ResolveReference(externalAssemblyFile, externalAssemblyOutputPath);
                    builder.Append(@"    <Reference Include=""" + fileRef + "\" />\n");
                }

                // Every occurrence of the exact placeholder is replaced; a template without it is
                // written unchanged.
                return text.Replace("${ExternalAssemblyFileReferences}", builder.ToString());
            };

            WriteTemplate(input, outputFile, logic);
        }

        /// <summary>
        /// Записывает шаблон, подставляя путь к библиотеке.
        /// </summary>
        private void WriteLibraryTemplate(Stream input, string outputFile)
        {
            // The substituted path is the directory holding this class's assembly file, taken at
            // the moment of writing.
            string renreNexLibPath = Path.GetDirectoryName(typeof(ProjectSimulation).Assembly.Location);
            Func<String, String> graphLogic = text => text.Replace("${RenreNexLib}", renreNexLibPath);
            WriteTemplate(input, outputFile, graphLogic);
        }

        /// <summary>
        /// Записывает шаблон, подставляя параметры моделирования.
        /// </summary>
        private void WriteRunTemplate(Stream input, string outputFile)
        {
            // The method group becomes the transform, so the specs are read only when
            // WriteTemplate calls it.
            Func<String, String> graphLogic = ReplaceSimulationSpecs;
            WriteTemplate(input, outputFile, graphLogic);
        }

        /// <summary>
        /// Записывает шаблон без изменений.
        /// </summary>
        private void WriteVerbatimTemplate(Stream input, string outputFile)
        {
            // The identity transform writes the template text unchanged.
            Func<String, String> graphLogic = text => text;
            WriteTemplate(input, outputFile, graphLogic);
        }

        /// <summary>
        /// Читает шаблон, преобразует его текст и записывает в файл.
        /// </summary>
        private void WriteTemplate(Stream input, string outputFile, Func<String, String> logic)
        {
            // The template is first buffered in a MemoryStream; the Seek back to the start is
            // needed because CopyTo leaves the position at the end, and reading from there would
            // give empty text.
            using (Stream input0 = new MemoryStream())
            {
                input.CopyTo(input0);
                input.Flush();

                input0.Seek(0, SeekOrigin.Begin);

                // StreamReader decodes as UTF-8 unless a byte order mark says otherwise; the whole
                // text is transformed in memory before any output file is opened.
                using (StreamReader reader = new StreamReader(input0))
                {
                    String text = logic(reader.ReadToEnd());
                    // File.CreateText creates the file or overwrites an existing one, writing
                    // UTF-8; the caller's input stream is not disposed here, and the return still
                    // disposes writer, reader and buffer in turn.
                    using (StreamWriter writer = File.CreateText(outputFile))
                    {
                        writer.Write(text);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Вычисляет полный путь ссылки относительно папки выходного файла.
        /// </summary>
        private static String ResolveReference(string fileRef, String outFilePath)
        {
            // GetFullPath with a base path leaves an absolute fileRef as it is and combines a
            // relative one with the directory of outFilePath; the base must be fully qualified, or
            // GetFullPath throws.
            String path = Path.GetFullPath(fileRef, Path.GetDirectoryName(outFilePath));
            return path;
        }

        /// <summary>
        /// Снимает признак наличия результата.
        /// </summary>
        public void UnlockSimulation()
        {
            // Only clears the result flag; session and job are left untouched.
            SetResultAvailable(false);
        }

        /// <summary>
        /// Возвращает имя модели, пригодное для имени файла.
        /// </summary>
        private String GetModelName()
        {
            // Without aiw the name is the empty string.
            if (aiw != null)
            {
                String name = aiw.Document.Info().Name();
                // Characters outside the allowed set become underscores, then runs of underscores
                // collapse into one; e.g. A~~B becomes A__B and then A_B.
                name = Regex.Replace(name, @"[^\w\s-_]", "_");
                name = Regex.Replace(name, @"[_]+", "_");

                // Truncation happens after collapsing, so the result is at most 128 characters.
                if (name.Length > 128)
                {
                    name = name.Substring(0, 128);
                }

                return name;
            }

            return "";
        }

        /// <summary>
        /// Конвертирует Real в строку.
        /// </summary>
        private static String FormatReal(double value)
        {
            // The special values are written as fixed lowercase words that ParseReal recognizes.
            if (double.IsInfinity(value))
            {
                if (double.IsPositiveInfinity(value))
                {
                    return "infinity";
                }
                else
                {
                    return "-infinity";
                }
            }
            else if (double.IsNaN(value))
            {
                return "nan";
            }
            else if (value == (int)value)
            {
                // A whole-number value uses the F format, which gives two decimals in the
                // invariant culture: 3.0 becomes 3.00.
                return string.Format(NumberFormatInfo.InvariantInfo, "{0:F}", value);
            }
            else
            {
                // Other values use the invariant default conversion, so 2.5 becomes 2.5 with a dot
                // whatever the user's culture.
                return Convert.ToString(value, NumberFormatInfo.InvariantInfo);
            }
        }

        /// <summary>
        /// Конвертирует строку в Real.
        /// </summary>
        private static double ParseReal(string s)
        {
            // Matching is exact and case-sensitive, so only the words FormatReal writes map to
            // infinities and NaN; anything else goes through the invariant conversion, which
            // throws FormatException on unparsable text and turns 3.00 back into 3.
            if (s == "infinity")
            {
                return double.PositiveInfinity;
            }
            else if (s == "-infinity")
            {
                return double.NegativeInfinity;
            }
            else if (s == "nan")
            {
                return double.NaN;
            }
            else
            {
                return Convert.ToDouble(s, NumberFormatInfo.InvariantInfo);
            }
        }

        /// <summary>
        /// Конвертирует Int в строку.
        /// </summary>
        private static String FormatInt(int value)
        {
            // The invariant culture keeps digits and the minus sign independent of user settings,
            // matching ParseInt.
            return Convert.ToString(value, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Конвертирует строку в Int.
        /// </summary>
        private static int ParseInt(string s)
        {
            // Throws FormatException for non-numeric text and OverflowException outside the Int32
            // range; the accept handler in ShowParametersPopup catches these.
            return Convert.ToInt32(s, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Выводит вопрос о сбросе моделирования.
        /// </summary>
        private void ShowResetPopup(ProjectPopup popup)
        {
            // The background is taken from the diagram host, and the text is the resetText
            // resource.
            YesNoControl control = new YesNoControl(resetText);
            control.InheritBackground(form.Diagram().Host());

            control.AddNoHandler(delegate (Object sender, EventArgs e)
            {
                // No only closes the popup.
                popup.IsShown = false;
            });

            control.AddYesHandler(delegate (Object sender, EventArgs e)
            {
                // Yes closes the popup, sets the result flag and reloads the project, in that
                // order; this path sets the flag to true, whereas ConfirmReset sets it to false.
                popup.IsShown = false;
                SetResultAvailable(true);
                session.ReloadSimulationProject();
            });

            // Content is set last, after both handlers are attached.
            popup.Content = control;
        }

        /// <summary>
        /// Выводит сообщение о том, что моделирование не может быть выполнено.
        /// </summary>
        private void ShowUnresolvedPopup(ProjectPopup popup)
        {
            // The text is the simulationUnresolvedText resource; confirming closes the popup.
            MessageControl control = new MessageControl(simulationUnresolvedText);
            control.CopyBackground(form.Diagram().Host());

            control.Confirmed += delegate (Object sender, EventArgs e)
            {
                popup.IsShown = false;
            };

            popup.Content = control;
        }

        /// <summary>
        /// Выводит окно выбора параметров моделирования.
        /// </summary>
        private void ShowParametersPopup(ProjectPopup popup)
        {
            // Fields are filled from the current settings as strings, reals through FormatReal and
            // integers through FormatInt, so the same text parses back with ParseReal and
            // ParseInt.
            SelectParameterControl control = new SelectParameterControl();
            control.SetStartTime(FormatReal(aiw.SpecsControl.StartTime));
            control.SetStopTime(FormatReal(aiw.SpecsControl.StopTime));
            control.SetDTime(FormatReal(aiw.SpecsControl.DTime));
            // Casts between enum types go through their numeric values, so Theme and ViewState,
            // and Layout2 and PriorityLevel, must give matching members equal values.
            control.SetIntegrationMethod((Theme)aiw.SpecsControl.Method);
            control.SetRandomSource((Layout2)aiw.SpecsControl.Randomness);
            control.SetRandomSeed(FormatInt(aiw.SpecsControl.RandomSeed));
            // The run-count field shows SimulationQueue.RunCount, while acceptance writes the
            // parsed value to both SpecsControl.RunCount and SimulationQueue.RunCount.
            control.SetRunCount(FormatInt(aiw.SimulationQueue.RunCount));

            control.SetBackgroundFrom(form.Diagram().Host());

            control.AddCancelled(delegate (Object sender, EventArgs e)
            {
                popup.IsShown = false;
            });

            control.AddAccepted(delegate (Object sender, EventArgs e)
            {
                // The parameters popup is closed before the values are applied, so any error
                // message appears in a fresh popup.
                popup.IsShown = false;

                try
                {
                    aiw.TraceMessage("Updating the parameters");
                    // Assignments happen one by one; if a parse throws, the fields already
                    // assigned keep their new values and the rest, along with UpdateControls, are
                    // skipped.
                    aiw.SpecsControl.StartTime = ParseReal(control.GetStartTime());
                    aiw.SpecsControl.StopTime = ParseReal(control.GetStopTime());
                    aiw.SpecsControl.DTime = ParseReal(control.GetDTime());
                    aiw.SpecsControl.RunCount = ParseInt(control.GetRunCount());
                    aiw.SpecsControl.Method = (ViewState)control.GetIntegrationMethod();
                    aiw.SpecsControl.Randomness = (PriorityLevel)control.GetRandomSource();
                    aiw.SpecsControl.RandomSeed = ParseInt(control.GetRandomSeed());
                    aiw.SimulationQueue.RunCount = ParseInt(control.GetRunCount());

                    // UpdateControls runs only after every value has been parsed and assigned.
                    aiw.UpdateControls();
                }
                catch (Exception ex)
                {
                    // Any exception is shown by its Message text in a separate popup that closes
                    // on confirmation.
                    form.ShowPopup(delegate (ProjectPopup errorPopup)
                    {
                        MessageControl errorControl = new MessageControl(ex.Message);
                        errorControl.CopyBackground(form.Diagram().Host());

                        errorControl.Confirmed += delegate (Object errorSender, EventArgs errorArgs)
                        {
                            errorPopup.IsShown = false;
                        };

                        errorPopup.Content = errorControl;
                    });
                }
            });

            popup.Content = control;
        }

        /// <summary>
        /// Показывает диалог выбора папки.
        /// </summary>
        private async void SelectFolder()
        {
            // async void lets this method be handed to the Task in BeginSelectFolder; exceptions
            // after the await are not reported through that task.
            await ShowFolderDialogAsync();
        }

        /// <summary>
        /// Выводит сообщение об успешном экспорте прикладной модели.
        /// </summary>
        private void ShowExportDonePopup(ProjectPopup popup)
        {
            // Shows the exportApplicationDoneTitle text; confirming closes the popup.
            MessageControl content = new MessageControl(exportApplicationDoneTitle);
            content.CopyBackground(form.Diagram().Host());

            content.Confirmed += delegate (Object sender, EventArgs e)
            {
                popup.IsShown = false;
            };

            popup.Content = content;
        }

        /// <summary>
        /// Заменяет текст заменителей по текущим значениям симуляции.
        /// </summary>
        private String ReplaceSimulationSpecs(String text)
        {
            // Values use the invariant culture's default double format, so 10 becomes 10 here
            // where FormatReal would write 10.00; every occurrence of each placeholder is
            // replaced.
            return text
                .Replace("${StartTime}", aiw.SpecsControl.StartTime.ToString(CultureInfo.InvariantCulture))
                .Replace("${StopTime}", aiw.SpecsControl.StopTime.ToString(CultureInfo.InvariantCulture))
                .Replace("${DTime}", aiw.SpecsControl.DTime.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Синхронизатор событий User Interface через диспетчер элемента управления.
        /// </summary>
        private class DispatcherInvoker : UiDispatcher
        {
            /// <summary>
            /// Создает новый экземпляр класса.
            /// </summary>
            public DispatcherInvoker(System.Windows.Controls.Control control)
                : base()
            {
                // The control is stored only to reach its Dispatcher, so Post and NeedsDispatch
                // need it to be non-null.
                this.control = control;
            }

            /// <summary>
            /// Асинхронно выполняет действие в потоке элемента управления.
            /// </summary>
            public override void Post(Action action)
            {
                // BeginInvoke queues the action on the control's dispatcher thread and returns at
                // once without waiting for it to run.
                control.Dispatcher.BeginInvoke(action);
            }

            /// <summary>
            /// Возвращает признак, что вызов выполняется не из потока элемента управления.
            /// </summary>
            public override Boolean NeedsDispatch
            {
                get
                {
                    // The result is true only when the caller is on a thread other than the
                    // control's, which is when actions must be sent through Post.
                    Boolean result = !control.Dispatcher.CheckAccess();
                    return result;
                }
            }
        }
    }
}
