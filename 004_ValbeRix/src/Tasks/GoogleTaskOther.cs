using System;
using log4net;

using ATask = ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    class GoogleTaskOther : BaseTaskOther
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleTaskOther));

        public GoogleTaskOther(BaseVisitableTasks parent, ATask.GTask googleTask, Settings settings) : base (parent)
        {
            _completed = googleTask.Completed;
            _completedDate = googleTask.CompletedDate;
            // Если в задаче присутствует дата завершения выполнения задачи
            // и она есть, то посмотрим, нужно ли сохранять ее или пропусить
            // то бишь если таск закончен более заданного числа дней назад, то нужно пропустить такой
            // таск при синхронизации лотус->таски их и удалить из обоих приложений
            if (_completed && _completedDate != DateTime.MinValue && settings.TskTskSkipComplAgo)
            {
                if((DateTime.Now - _completedDate).TotalDays >= settings.TskTskSkipComplAgoDays)
                    ((BaseTask)parent).SkipTaskCompletedAgo = true;
            }
        }
    }
}
