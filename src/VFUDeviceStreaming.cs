using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using VFU;

partial class VFUDevice
{
    /// <summary>
    /// Runs on the SDK thread. It queues updateBuffer on the UI dispatcher at Send priority; frames
    /// that arrive while one update is queued or running are skipped.
    /// </summary>
    private void processArrivedFrame(VfImage image)
    {
        try
        {
            DispatcherOperation lastOperation = m_streamOperation;
            if (lastOperation == null || lastOperation.Status == DispatcherOperationStatus.Completed)
            {
                updateBufferDelegate updateBufferCb = new updateBufferDelegate(updateBuffer);
                m_streamOperation = Dispatcher.BeginInvoke(DispatcherPriority.Send, updateBufferCb, image);
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(string.Format("Exception in processArrivedFrame:{0}", e.Message));
        }
    }

    /// <summary>
    /// Runs on the dispatcher. A frame of another size replaces the buffer with a Bgr24 one of the
    /// frame's size before its pixels are written.
    /// </summary>
    private void updateBuffer(VfImage image)
    {
        if (m_buffer.PixelWidth != image.Width || m_buffer.PixelHeight != image.Height)
        {
            m_buffer = new WriteableBitmap(image.Width, image.Height, 96, 96, PixelFormats.Bgr24, null);
        }
        m_buffer.WritePixels(new Int32Rect(0, 0, image.Width, image.Height), image.Data, image.Width * 3, 0);
    }

    private void frameDropped()
    {
        Trace.WriteLine(string.Format("Frame dropped on camera {0}", m_id));
    }

    unsafe private void updateImageRoi()
    {
        m_propertyController.get_imageRoi(m_imageRoi);
    }
}
