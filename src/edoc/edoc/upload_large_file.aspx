<%@ Page Language="C#" Inherits="edoc.edoc.upload_large_file" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>上传</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer;</script>
</head>
<body>
<div class="layui-container">
    <fieldset class="layui-elem-field"><legend>上传文件</legend>
        <div class="layui-field-box"><input type="file" id="files" multiple="multiple" /></div>
    </fieldset>
    <fieldset class="layui-elem-field"><legend>上传文件夹</legend>
        <div class="layui-field-box"><input type="file" id="folder" webkitdirectory="webkitdirectory" multiple="multiple" /></div>
    </fieldset>
    <ul id="log"></ul>
</div>
<script>
    var treeid = new URLSearchParams(location.search).get('treeid') || '0';
    var MB = 1024 * 1024, SMALL = 4 * MB, CHUNK = 2 * MB;

    function note(text) { var li = document.createElement('li'); li.textContent = text; document.getElementById('log').appendChild(li); return li; }

    // POST a form, answer the response text (throws on an HTTP error)
    async function post(url, fields) {
        var fd = new FormData();
        fields.forEach(function (f) { fd.append.apply(fd, f); });
        var r = await fetch(url, { method: 'POST', body: fd, credentials: 'same-origin' });
        var text = await r.text();
        if (!r.ok) throw new Error('HTTP ' + r.status);
        return text.trim();
    }

    // one file to ../Gallery/Gallery.aspx: whole when small, else in 2 MB chunks and a merge
    async function sendFile(file) {
        var url = '../Gallery/Gallery.aspx', li = note(file.name + '：上传中');
        if (file.size < SMALL) {
            if (await post(url, [['currenttreeid', treeid], ['file', file]]) != '1') throw new Error('保存失败');
        } else {
            var guid = Date.now().toString(36) + Math.random().toString(36).slice(2), chunks = Math.ceil(file.size / CHUNK);
            for (var i = 0; i < chunks; i++) {
                var ans = JSON.parse(await post(url, [['chunk', i], ['chunks', chunks], ['guid', guid], ['types', 'upload'],
                    ['file', file.slice(i * CHUNK, (i + 1) * CHUNK), file.name]]));
                if (ans.hasError == 'true') throw new Error('分片上传失败');
                li.textContent = file.name + '：' + Math.round((i + 1) * 100 / chunks) + '%';
            }
            // Request["fileName"] and Request["filename"] are one key to ASP.NET (keys ignore case): send it once, url-encoded
            if (await post(url, [['types', 'merge'], ['chunk', 0], ['guid', guid], ['filename', encodeURIComponent(file.name)],
                ['length', file.size], ['mineType', file.type], ['treeid', treeid]]) != '1') throw new Error('合并失败');
        }
        li.textContent = file.name + '：完成';
    }

    // one file of a chosen folder to ../purchase/_uploadpic2.aspx, which answers {errorcode, errtext, ...}
    async function sendFolderFile(file) {
        var li = note(file.webkitRelativePath + '：上传中');
        var ans = JSON.parse(await post('../purchase/_uploadpic2.aspx?id=' + treeid,
            [['id', treeid], ['fullPath', file.webkitRelativePath], ['file', file]]));
        if (ans.errorcode != '0') throw new Error(ans.errtext);
        li.textContent = file.webkitRelativePath + '：完成';
    }

    // send the files one by one; at the end reload the page that opened this one
    async function run(files, send) {
        var errors = [];
        for (var i = 0; i < files.length; i++) {
            try { await send(files[i]); }
            catch (e) { errors.push((files[i].webkitRelativePath || files[i].name) + '：' + e.message); note(errors[errors.length - 1]); }
        }
        var done = function () { if (parent !== window) parent.location.reload(); else location.href = document.referrer || location.href; };
        if (errors.length) layer.alert(errors.length + ' 个文件上传失败，见列表', { end: done }); else done();
    }

    document.getElementById('files').onchange = function () { run(Array.prototype.slice.call(this.files), sendFile); };
    document.getElementById('folder').onchange = function () { run(Array.prototype.slice.call(this.files), sendFolderFile); };
</script>
</body>
</html>
