/*
 * Adapts a PipeWriter to IBufferWriter<byte> so the synchronous MessagePack serializer can write
 * into a pipe, passing buffer requests straight through.
 */
using System;
using System.Buffers;
using System.IO.Pipelines;

namespace Nortavik.Serialization.MessagePack
{
    public class BufferedPipeWriter : IBufferWriter<byte>
    {
        private readonly PipeWriter _pipeWriter;

        public BufferedPipeWriter(PipeWriter pipeWriter)
        {
            _pipeWriter = pipeWriter;
        }

        public void Advance(int count)
        {
            // Each commit is flushed at once, and the call blocks while the pipe holds back its
            // writer.
            _pipeWriter.Advance(count);
            _pipeWriter.FlushAsync().AsTask().Wait();
        }

        public Memory<byte> GetMemory(int sizeHint = 0)
        {
            return _pipeWriter.GetMemory(sizeHint);
        }

        public Span<byte> GetSpan(int sizeHint = 0)
        {
            return _pipeWriter.GetSpan(sizeHint);
        }
    }
}
