using System.Collections.Generic;
using Tordalor.Pipes;

namespace Tordalor.PipeItems
{
    /// <summary>
    /// Places a pipe's coins and power-ups.
    /// </summary>
    public interface PipeItemGenerator
    {
        int GetMinimumSegmentsFromObstacle();
        void GenerateItems(Dictionary<PipeItemType, int> parItemQuantities, Pipe parCurrentPipe, Pipe parNextPipe);
    }
}
